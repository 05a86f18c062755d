/*
 * Drives the Account screen through sign-up, sign-in and password reset by typing into named
 * fields and calling screen methods through Run, then checks the alert text each call returns. It
 * also checks the active scene, the files saved on this device and the server's user records.
 * Every test uses the shared Email and Password and starts on the Account scene that the
 * constructor opens.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using StandInServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Welridor.Tests
{
    public class AccountTests : AppTest
    {
        public AccountTests(ServerFixture server) : base(server)
        {
            // Every test starts from this scene, so a test that resets the host must open it again
            // itself, as the reset test does.
            Open("Account");
        }

        /// <summary>
        /// This only fills the two sign-up fields, so a test decides when AccountScreen.SignUp runs
        /// and can check each answer it gives.
        /// </summary>
        void SignUp(string email, string password)
        {
            Run("type SignupEmail " + email);
            Run("type SignupPassword " + password);
        }

        static bool Played(string clip)
        {
            // Only active AudioSources are searched, since FindObjectsOfType is called without
            // includeInactive; a source that has played nothing is skipped by the null check.
            return Object.FindObjectsOfType<AudioSource>().Any(s => s.LastOneShot != null && s.LastOneShot.name == clip);
        }

        [Fact]
        public void SignUpOnceThenRefusesTheSameEmail()
        {
            SignUp(Email, Password);
            Assert.Contains("\"Sign up successful! Check your E-mail\"", Run("call AccountScreen.SignUp"));
            Assert.True(Played("SignIn"));

            // A second sign-up with the same email is refused, not turned into another account.
            Assert.Contains("\"You have already signed up.\"", Run("call AccountScreen.SignUp"));

            // The trailing space types an empty value, which clears the password, so the screen
            // asks for both fields again.
            Run("type SignupPassword ");
            Assert.Contains("\"Enter email and password\"", Run("call AccountScreen.SignUp"));
        }

        [Fact]
        public void SignInWritesTheUserAndLoadsTheMainScene()
        {
            SignUp(Email, Password);
            Run("call AccountScreen.SignUp");
            Run("type LoginEmail " + Email);
            // With the login password still empty the screen prompts instead of signing in.
            Assert.Contains("\"Enter email/password\"", Run("call AccountScreen.SignIn"));
            Run("type LoginPassword wrong");
            Assert.Contains("\"Login Failed! Please check your credentials\"", Run("call AccountScreen.SignIn"));

            Run("type LoginPassword " + Password);
            // The profile that sign-in downloads is set on the server's own record, under a lock
            // on ServerState.Current as its other edits are, so the saved JSON can be checked.
            lock (ServerState.Current)
            {
                var user = ServerState.Current.users[Email];
                user.gender = "female";
                user.avatarName = "Ann";
                user.height = 170;
            }
            Run("call AccountScreen.SignIn");

            Assert.StartsWith("COGNIT ", Config.Token);
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
            // Spaces are stripped so the check holds whatever indentation the JSON uses; the
            // avatarName "Ann" must come back as the username.
            Assert.Contains("\"username\":\"Ann\"", File.ReadAllText(LocalPaths.UserProfileJson(Email)).Replace(" ", ""));
            Assert.Contains(Email, File.ReadAllText(LocalPaths.RememberJson));
        }

        [Fact]
        public void ResetPasswordWithTheMailedCode()
        {
            SignUp(Email, Password);
            Run("call AccountScreen.SignUp");
            Assert.Contains("\"Please enter email\"", Run("call AccountScreen.ForgotPassword"));
            Run("type LoginEmail nobody@test.example");
            Assert.Contains("\"Email not recognized!\"", Run("call AccountScreen.ForgotPassword"));
            Run("type LoginEmail " + Email);
            var screen = Run("call AccountScreen.ForgotPassword");
            Assert.Contains("\"Please Check your Email for Verification Code!\"", screen);
            Assert.Contains("ForgotEmail", screen);

            // After a restart the reset is asked for again and confirmed without Auth.Init.
            Host.Reset();
            Open("Account");
            Run("type LoginEmail " + Email);
            Run("call AccountScreen.ForgotPassword");
            // Only the login email has been typed; the forgot-password form's own fields are still
            // empty.
            Assert.Contains("\"Please Fill all the Credentials\"", Run("call AccountScreen.ConfirmForgotPassWord"));
            Run("type ForgotEmail " + Email);
            Run("type ForgotPasswordInput New-Secret-1");
            // A code other than the mailed one is refused with the verification prompt.
            Run("type ForgotVerification 000000x");
            Assert.Contains("\"Please check your E-mail for Verification Code!\"", Run("call AccountScreen.ConfirmForgotPassWord"));
            var mail = File.ReadAllText(Path.Combine(ServerState.Current.DataFolder, "outbox", Email + ".txt"));
            // The outbox file can hold one message per reset request, so the last match is the
            // code from the request made after the restart.
            var code = Regex.Matches(mail, @"verification code is (\S+)").Last().Groups[1].Value;
            Run("type ForgotVerification " + code);
            Assert.Contains("\"Successfully Changed Password!\"", Run("call AccountScreen.ConfirmForgotPassWord"));

            // Signing in with the new password shows the change reached the server.
            Run("type LoginEmail " + Email);
            Run("type LoginPassword New-Secret-1");
            Run("call AccountScreen.SignIn");
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        }
    }
}
