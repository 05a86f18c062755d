/*
 * Backs the account UI. Sign-in, sign-up and the two-step password reset each check their input
 * fields, initialise Auth, call it, and report the outcome in one response text. A successful
 * sign-in stores a prefixed token, and OnSignIn then fetches user info, builds User.Current from
 * the typed email and password, saves and remembers that user, and loads MainScene. The reset flow
 * swaps from the sign-in panel to the reset panel once a code is sent, and back once the new
 * password is accepted.
 */
using System;
using Welridor.Auth;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Welridor.Auth
{
    public class AccountScreen : MonoBehaviour
    {
        #region FIELDS
        [SerializeField] InputField LoginEmail, LoginPassword;
        [SerializeField] InputField SignupEmail, SignupPassword;
        [SerializeField] Text ResposeText;
        [SerializeField] InputField ForgotEmail;
        [SerializeField] InputField ForgotVerification;
        [SerializeField] InputField ForgotPasswordInput;
        [SerializeField] GameObject ResetPasswordGO;
        [SerializeField] GameObject SignInGO;

        public UnityEvent onSignUpSuccess;

        public static event Action OnGuestEnter;
        #endregion

        #region PUBLIC-METHOD
        public void SignIn()
        {
            // Only empty fields are rejected; a value of spaces passes through to Auth.
            if (string.IsNullOrEmpty(LoginEmail.text) || string.IsNullOrEmpty(LoginPassword.text))
            {
                ShowResponse("Enter email/password");
                return;
            }

            Auth.Init(() => {
                Auth.Instance.SignIn(LoginEmail.text, LoginPassword.text, (success, token) => {
                    if (success)
                    {
                        // Config.Token is set before OnSignIn, so it is in place when the user
                        // info is requested.
                        Config.Token = "COGNIT " + token;
                        OnSignIn(LoginEmail.text, LoginPassword.text);
                        
                    }
                    else
                    {
                        ShowResponse("Login Failed! Please check your credentials");
                        return;
                    }
                });
            });
        }

        public void SignUp()
        {
            if (string.IsNullOrEmpty(SignupEmail.text) || string.IsNullOrEmpty(SignupPassword.text))
            {
                ShowResponse("Enter email and password");
                return;
            }

            Auth.Init(() => {
                Auth.Instance.SignUp(SignupEmail.text, SignupPassword.text, (success, result) => {
                    if (success)
                    {
                        ShowResponse("Sign up successful! Check your E-mail");
                        AudioManager.Instance.PlaySFX("SignIn");
                    }
                    else
                    {
                        // Every sign-up failure shows this same message, whatever the cause.
                        ShowResponse("You have already signed up.");
                        return;
                    }
                });
            });
        }

        public void ForgotPassword()
        {
            string forgotEmailAddress = string.Empty;

            // The reset request uses the login email field, not ForgotEmail.
            if (LoginEmail.text.IsNullOrEmpty() == false)
            {
                forgotEmailAddress = LoginEmail.text;
                Auth.Init(() => {
                    Auth.Instance.ForgotPassword(forgotEmailAddress, res =>
                    {
                        Debug.Log(res);
                        if (res == true)
                        {
                            ShowResponse("Please Check your Email for Verification Code!");
                            ResetPasswordGO.SetActive(true);
                            SignInGO.SetActive(false);
                        }
                        else
                        {
                            ShowResponse("Email not recognized!");
                        }
                    });
                });
            }
            else
            {
                ShowResponse("Please enter email");
            }
        }


        public void ConfirmForgotPassWord()
        {
            string forgotEmail = string.Empty;
            string forgotPassword = string.Empty;
            string forgotVerification = string.Empty;

            if (ForgotEmail.text.IsNullOrEmpty() == false && ForgotVerification.text.IsNullOrEmpty() == false && ForgotPasswordInput.text.IsNullOrEmpty() == false)
            {
               
                    forgotEmail = ForgotEmail.text;
                    forgotPassword = ForgotPasswordInput.text;
                    forgotVerification = ForgotVerification.text;
                    // Auth.Init is not called here; this step relies on ForgotPassword having
                    // initialised Auth earlier in the same flow.
                    Auth.Instance.ConfirmForgotPassword(forgotEmail, forgotVerification, forgotPassword, res =>
                    {
                        if (res == true)
                        {
                            ShowResponse("Successfully Changed Password!");
                            ResetPasswordGO.SetActive(false);
                            SignInGO.SetActive(true);
                        }
                        else
                        {
                            ShowResponse("Please check your E-mail for Verification Code!");

                        }
                    });
            }
            else
            {
                ShowResponse("Please Fill all the Credentials");
            }
        }                                                
        #endregion

        #region PRIVATE-METHOD
        private void OnSignIn(string email, string password)
        {
            API.GetUserInfo((status, res) => {
                if (status)
                {
                        ShowResponse("Login Success! Welcome");
                        AudioManager.Instance.PlaySFX("SignIn");
                        BlipSystem.Publish("got-access-token");
                        // Persistence is initialised for this email before User.Current is
                        // replaced.
                        PersistenceManager.Instance.Init(email);
                        UserInfo info = JsonUtility.FromJson<UserInfo>(res);
                        User.isNew = info.isNew;                    
                        // A fresh User replaces User.Current, so nothing from an earlier user
                        // carries over. The typed password is kept on it and passed to
                        // RememberUser.
                        User user = new User();
                        user.loginType = LoginType.AWS;
                        user.email = email;
                        user.password = password;
                        User.Current = user;
                        if (!User.isNew)
                        {
                            User.Current.username = info.avatarName;
                            User.Current.height = (int)info.height;
                            // Same mapping as the main scene: genderByte 0 means female.
                            User.Current.isFemale = info.genderByte == 0;
                        }
                        else
                        {
                            Debug.Log("new user h");
                        }
                        UserUtility.WriteCurrentUser();
                        UserUtility.RememberUser(user);                    
                        // The user is written and remembered before the scene changes, so
                        // MainScene starts with it in place.
                        SceneManager.LoadScene("MainScene");                    
                }
                else
                {
                    ShowResponse("Login Failed! Please try again");
                }
            });
        }

        private void ShowResponse(string message)
        {
            ResposeText.enabled = true;
            ResposeText.text = message;
        }

        private void CallForWelcomeEmail(string idToken)
        {
            API.CallForWelcomeEmail(idToken, (success) =>
            {

            });
        }
        #endregion

    }
}
