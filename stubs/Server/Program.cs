// Stand-in for the app's servers: its API, the Cognito sign-in service, the image search and the referral service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SixLabors.ImageSharp.PixelFormats;

namespace StandInServer
{
    /// <summary>
    /// One request as the handlers see it: the signed-in user (from "Authorization: COGNIT token"),
    /// the raw body, and the fields of a url-encoded or multipart form.
    /// </summary>
    public class Req
    {
        public HttpContext C;
        public UserRecord User;
        public byte[] Body = new byte[0];
        public IFormCollection Form;

        public string Text => Encoding.UTF8.GetString(Body);

        public string Route(string name) => C.Request.RouteValues[name]?.ToString();

        public string Query(string name) => C.Request.Query[name];

        public string Field(string name)
        {
            if (Form != null) return Form[name];
            return QueryHelpers.ParseQuery(Text).TryGetValue(name, out var v) ? v.ToString() : null;
        }

        public byte[] File(string name)
        {
            var file = Form?.Files[name];
            if (file == null) return null;
            using (var ms = new MemoryStream())
            {
                file.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }

    public class Program
    {
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// Builds and starts the server on that address; a test stops it with StopAsync.
        /// </summary>
        public static WebApplication Start(string url, string dataFolder = null)
        {
            var args = new List<string> { "--urls", url };
            if (dataFolder != null) args.AddRange(new[] { "--data", dataFolder });
            var app = Build(args.ToArray());
            app.Start();
            return app;
        }

        /// <summary>
        /// Args: --urls (default http://127.0.0.1:8081), --data (default env WELRIDOR_SERVER_DATA,
        /// else ./server-data).
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:8081");
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var folder = builder.Configuration["data"] ?? Environment.GetEnvironmentVariable("WELRIDOR_SERVER_DATA") ?? "server-data";
            var S = ServerState.Open(Path.GetFullPath(folder));
            var cat = Catalogue.Load();
            var app = builder.Build();
            app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("Stand-in server on " + string.Join(", ", app.Urls) + ", data in " + S.DataFolder));

            void On(string method, string pattern, bool auth, Func<Req, IResult> handler)
            {
                app.MapMethods(pattern, new[] { method }, async (HttpContext c) =>
                {
                    var r = new Req { C = c };
                    if (c.Request.ContentType?.StartsWith("multipart/") == true)
                    {
                        r.Form = await c.Request.ReadFormAsync();
                    }
                    else
                    {
                        using (var ms = new MemoryStream())
                        {
                            await c.Request.Body.CopyToAsync(ms);
                            r.Body = ms.ToArray();
                        }
                    }
                    lock (S)
                    {
                        r.User = S.UserOf(c.Request.Headers["Authorization"]);
                        if (auth && r.User == null) return Results.Text("Unauthorized", "text/plain", null, 401);
                        return handler(r);
                    }
                });
            }

            IResult Text(string s, int status = 200) => Results.Text(s, "text/plain", Encoding.UTF8, status);
            IResult Json(object o) => Results.Text(JsonConvert.SerializeObject(o), "application/json", Encoding.UTF8);
            IResult Png(byte[] bytes) => Results.Bytes(bytes, "image/png");
            IResult NotFound(string what) => Text(what + " not found", 404);
            IResult NotPaid() => Text("Not paid", 402);
            IResult IconList(byte[] png) => Json(new[] { new Dictionary<string, string> { { "iconBytes", Convert.ToBase64String(png) } } });

            GenCloth Gen(Req r, string key = "gid") => S.cloths.TryGetValue(r.Route(key), out var g) ? g : null;

            // A created cloth and the reply the app parses (ClothCreationResult).
            IResult Created(UserRecord owner, string clothId, JObject request, byte[] texture, byte[] icon)
            {
                var gid = "gen_" + ServerState.NewId(6);
                S.cloths[gid] = new GenCloth { owner = owner?.email, clothId = clothId, request = request, texture = texture, icon = icon };
                S.Save();
                return Json(new { clothId, generatedClothId = gid, iconBytes = Convert.ToBase64String(icon), textureBytes = Convert.ToBase64String(texture) });
            }

            // ---- Cognito (JSON protocol) ----
            IResult Amz(JObject o, int status = 200) => Results.Text(o.ToString(Formatting.None), "application/x-amz-json-1.1", null, status);
            IResult AmzError(string type, string message) => Amz(new JObject { ["__type"] = type, ["message"] = message }, 400);

            On("POST", "/cognito", false, r =>
            {
                var op = ((string)r.C.Request.Headers["X-Amz-Target"] ?? "").Split('.').Last();
                var b = JObject.Parse(r.Text);
                var email = (string)(b["Username"] ?? b["AuthParameters"]?["USERNAME"]) ?? "";
                S.users.TryGetValue(email, out var u);
                switch (op)
                {
                    case "SignUp":
                        if (u != null) return AmzError("UsernameExistsException", "An account with the given email already exists.");
                        // A new user is stored with the password exactly as sent and reported as
                        // confirmed at once. Cognito checks the password against the pool's
                        // password policy and rejects a weak one with InvalidPasswordException. By
                        // default Cognito also leaves a new user unconfirmed until a confirmation
                        // code is verified.
                        u = new UserRecord { email = email, password = (string)b["Password"], sub = Guid.NewGuid().ToString() };
                        S.users[email] = u;
                        S.Save();
                        return Amz(new JObject { ["UserConfirmed"] = true, ["UserSub"] = u.sub });
                    case "InitiateAuth":
                        // AuthFlow is never read, so every flow is handled as a plain
                        // username-and-password check. Cognito requires AuthFlow and answers each
                        // flow differently.
                        if (u == null) return AmzError("UserNotFoundException", "User does not exist.");
                        if (u.password != (string)b["AuthParameters"]?["PASSWORD"]) return AmzError("NotAuthorizedException", "Incorrect username or password.");
                        var token = S.Issue(u);
                        S.Save();
                        // AccessToken and RefreshToken are random strings here, while Cognito
                        // returns a signed JWT as the access token. No session or challenge step
                        // is ever returned.
                        return Amz(new JObject
                        {
                            ["AuthenticationResult"] = new JObject { ["IdToken"] = token, ["AccessToken"] = ServerState.NewId(24), ["RefreshToken"] = ServerState.NewId(24), ["ExpiresIn"] = 3600, ["TokenType"] = "Bearer" },
                            ["ChallengeParameters"] = new JObject()
                        });
                    case "ForgotPassword":
                        if (u == null) return AmzError("UserNotFoundException", "Username/client id combination not found.");
                        // The code is a six-digit number and stays valid until it is used or
                        // replaced by another ForgotPassword call. Cognito reset codes expire
                        // after a while.
                        u.resetCode = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
                        S.Save();
                        S.Mail(email, "Your password reset code", "Your verification code is " + u.resetCode);
                        // Destination is the full email address, whereas Cognito returns a masked
                        // form of it.
                        return Amz(new JObject { ["CodeDeliveryDetails"] = new JObject { ["AttributeName"] = "email", ["DeliveryMedium"] = "EMAIL", ["Destination"] = email } });
                    case "ConfirmForgotPassword":
                        if (u == null) return AmzError("UserNotFoundException", "Username/client id combination not found.");
                        if (u.resetCode == null || u.resetCode != (string)b["ConfirmationCode"]) return AmzError("CodeMismatchException", "Invalid verification code provided, please try again.");
                        // The new password is stored without any password-policy check, which
                        // Cognito would apply.
                        u.password = (string)b["Password"];
                        u.resetCode = null;
                        S.Save();
                        return Amz(new JObject());
                    default:
                        return AmzError("UnknownOperationException", "Unknown operation " + op);
                }
            });

            // ---- User info ----
            On("POST", "/api/user-info/set-gender", true, r =>
            {
                r.User.gender = r.Field("gender");
                S.Save();
                return Text("Gender set");
            });
            On("POST", "/api/user-info/set-height-name", true, r =>
            {
                if (int.TryParse(r.Field("height"), out var height)) r.User.height = height;
                if (r.Field("avatarName") != null) r.User.avatarName = r.Field("avatarName");
                S.Save();
                return Text("Height and name set");
            });
            On("GET", "/api/user-info/get-user-info", true, r =>
                Json(new { isNew = r.User.IsNew, avatarName = r.User.avatarName, height = r.User.height, genderByte = r.User.gender == "male" ? 1 : 0 }));
            On("POST", "/api/user-info/welcome-email", true, r =>
            {
                S.Mail(r.User.email, "Welcome", "Welcome! Your account " + r.User.email + " is ready.");
                return Text("Welcome email sent");
            });
            On("GET", "/api/user-info/user-owned-items/hair-ids", true, r => Json(r.User.ownedHair));

            // ---- Selfie and head ----
            On("POST", "/api/selfie/upload", true, r =>
            {
                var bytes = r.File("file");
                if (bytes == null) return Text("No file", 400);
                using (var img = Assets.Load(bytes))
                {
                    r.User.headTexture = Assets.Scaled(img, 128, Math.Max(1, 128 * img.Height / img.Width));
                    r.User.headObj = Assets.HeadObj(img);
                    r.User.skinColor = Assets.Hex(Assets.MiddleColor(img));
                }
                S.Save();
                return Text(r.User.headObj);
            });
            IResult HeadTexture(Req r) => r.User.headTexture == null ? NotFound("Head") : Png(r.User.headTexture);
            IResult HeadObj(Req r) => r.User.headObj == null ? NotFound("Head") : Text(r.User.headObj);
            IResult Skin(Req r, float shade) => r.User.skinColor == null ? NotFound("Skin tone") :
                Png(Assets.Png(16, 16, (x, y) => Assets.Mix(Assets.FromHex(r.User.skinColor), new Rgba32(0, 0, 0, 255), shade)));
            On("GET", "/api/selfie/download/texture", true, HeadTexture);
            On("GET", "/api/selfie/download/obj", true, HeadObj);
            On("GET", "/api/user-info/download/obj", true, HeadObj);
            On("GET", "/api/user-info/download/neck-skintone", true, r => Skin(r, 0.1f));
            On("GET", "/api/user-info/download/body-skintone", true, r => Skin(r, 0f));
            On("GET", "/api/user-info/get-skin-color", true, r => r.User.skinColor == null ? NotFound("Skin tone") : Text(r.User.skinColor));

            // ---- Body measurements ----
            foreach (var view in new[] { "front", "side" })
            {
                On("POST", "/api/body-measurement/" + view, true, r =>
                {
                    var bytes = r.File("file");
                    if (bytes == null) return Text("No file", 400);
                    using (var img = Assets.Load(bytes))
                    {
                        var json = Assets.Measure(img, cat, r.User.gender, view);
                        if (view == "front") r.User.front = json; else r.User.side = json;
                    }
                    S.Save();
                    return Text(view == "front" ? r.User.front : r.User.side);
                });
                On("GET", "/api/body-measurement/get-" + view, true, r =>
                {
                    var json = view == "front" ? r.User.front : r.User.side;
                    return json == null ? NotFound("Measurement") : Text(json);
                });
            }

            // ---- Catalogue clothes, graphics, patterns ----
            On("GET", "/api/clothes/{gender}/default-cloth-ids", true, r =>
                cat.cloths.TryGetValue(r.Route("gender"), out var ids) ? Json(ids) : NotFound("Gender"));
            On("GET", "/api/clothes/{id}/icons", true, r => cat.IsCloth(r.Route("id")) ? IconList(Assets.Icon(r.Route("id"))) : NotFound("Cloth"));
            On("GET", "/api/clothes/{id}/icons-editable", true, r => cat.IsCloth(r.Route("id")) ? IconList(Assets.EditableIcon(r.Route("id"))) : NotFound("Cloth"));
            On("GET", "/api/clothes/download/{id}/asset", true, r =>
                cat.IsCloth(r.Route("id")) ? Results.Bytes(Assets.Bundle("clothes", r.Route("id"), cat), "application/octet-stream") : NotFound("Cloth"));
            On("GET", "/api/clothes/graphics-ids", true, r => Json(cat.graphics));
            On("GET", "/api/clothes/pattern-ids", true, r => Json(cat.patterns));
            On("GET", "/api/clothes/download/graphics/{id}", true, r => cat.graphics.Contains(r.Route("id")) ? Png(Assets.Graphic(r.Route("id"))) : NotFound("Graphic"));
            On("GET", "/api/clothes/download/patterns/{id}", true, r => cat.patterns.Contains(r.Route("id")) ? Png(Assets.Pattern(r.Route("id"))) : NotFound("Pattern"));

            // ---- Created clothes ----
            On("POST", "/api/clothes/create", true, r =>
            {
                var p = JObject.Parse(r.Text);
                var clothId = (string)p["clothId"];
                if (!cat.IsCloth(clothId ?? "")) return NotFound("Cloth");
                var texture = Assets.ClothTexture(p, cat);
                using (var img = Assets.Load(texture))
                    return Created(r.User, clothId, p, texture, Assets.Scaled(img, 8, 8));
            });
            On("POST", "/api/clothes/process-image/{gender}", false, r =>
            {
                var bytes = r.File("file");
                if (bytes == null) return Text("No file", 400);
                using (var img = Assets.Load(bytes))
                {
                    var gender = r.Route("gender") == "0" ? "female" : "male";
                    var clothId = cat.cloths[gender].First(x => x.StartsWith(gender + "_" + Assets.KindOf(img) + "_"));
                    return Json(new { clothId, colorCodes = Assets.ColorCodes(img, 3) });
                }
            });
            On("POST", "/api/clothes/process-upload-next", false, r =>
            {
                var bytes = r.File("file");
                var p = JObject.Parse(r.Field("clothCreationParams") ?? "{}");
                if (bytes == null || !cat.IsCloth((string)p["clothId"] ?? "")) return Text("A file and the params of a known cloth are needed", 400);
                using (var img = Assets.Load(bytes))
                    return Created(r.User, (string)p["clothId"], p, Assets.Scaled(img, 64, 64), Assets.Scaled(img, 8, 8));
            });
            On("POST", "/api/clothes/process-upload-segment", false, r =>
            {
                var bytes = r.File("file");
                var p = JObject.Parse(r.Field("clothCreationParams") ?? "{}");
                var code = r.Field("fileName");
                if (bytes == null || code == null || !cat.IsCloth((string)p["clothId"] ?? "")) return Text("A file, a colour code and the params of a known cloth are needed", 400);
                byte[] texture;
                using (var img = Assets.Load(bytes))
                    texture = Assets.Segment(img, code);
                using (var tex = Assets.Load(texture))
                    return Created(r.User, (string)p["clothId"], p, texture, Assets.Scaled(tex, 8, 8));
            });
            On("GET", "/api/clothes/{gid}/defaultClothId", true, r => Gen(r) == null ? NotFound("Generated cloth") : Text(Gen(r).clothId));
            On("GET", "/api/clothes/{gid}/icon", true, r =>
            {
                if (bool.TryParse(r.Query("isDefault"), out var isDefault) && isDefault)
                    return cat.IsCloth(r.Route("gid")) ? Png(Assets.Icon(r.Route("gid"))) : NotFound("Cloth");
                return Gen(r) == null ? NotFound("Generated cloth") : Png(Gen(r).icon);
            });
            On("GET", "/api/clothes/download/{gid}/texture", true, r => Gen(r) == null ? NotFound("Generated cloth") : Png(Gen(r).texture));
            On("GET", "/api/clothes/{gid}/price-map", true, r =>
            {
                var g = Gen(r);
                if (g == null) return NotFound("Generated cloth");
                var material = r.Query("materialId") ?? "";
                material = material.StartsWith("material_") ? material.Substring(9) : material;
                return Json(cat.PriceMap(g.clothId, (string)g.request["graphicsName"], (string)g.request["patternName"], material));
            });
            On("GET", "/api/clothes/{gid}/google-vision-api/links", true, r => Gen(r) == null ? NotFound("Generated cloth") : Json(Gen(r).links));
            On("POST", "/api/clothes/{gid}/google-vision-api/links", true, r =>
            {
                var g = Gen(r);
                if (g == null) return NotFound("Generated cloth");
                g.links = JsonConvert.DeserializeObject<List<string>>(r.Text);
                S.Save();
                return Text("Stored " + g.links.Count + " links");
            });
            On("GET", "/api/clothes/download/closet", true, r => Json(r.User.closet));

            // ---- Items: hair, shoes, handbags, environment ----
            On("GET", "/api/{item}/ids", true, r =>
            {
                var ids = cat.Items(r.Route("item"));
                if (ids == null) return NotFound("Item kind");
                return Json(ids.Select(id => new { id, isOwned = cat.free.Contains(id) || r.User.owned.Contains(id) }));
            });
            On("GET", "/api/{item}/{id}/icon", true, r =>
                cat.Items(r.Route("item"))?.Contains(r.Route("id")) == true ? Png(Assets.Icon(r.Route("id"))) : NotFound("Item"));
            On("GET", "/api/{item}/{id}/asset", true, r =>
            {
                var id = cat.ResolveItem(r.Route("item"), r.Route("id"));
                return id == null ? NotFound("Item") : Results.Bytes(Assets.Bundle(r.Route("item"), r.Route("id"), cat), "application/octet-stream");
            });

            // ---- Coins ----
            On("POST", "/api/currency/add-hair", true, r =>
            {
                var id = r.Field("hairId");
                var hex = (r.Field("hex") ?? "").ToUpperInvariant();
                if (id == null || !cat.hair.Contains(id)) return NotFound("Hair");
                var price = cat.prices["hair"];
                if (r.User.coins < price) return NotPaid();
                r.User.coins -= price;
                if (!r.User.ownedHair.Contains(id + "_" + hex)) r.User.ownedHair.Add(id + "_" + hex);
                if (!r.User.owned.Contains(id)) r.User.owned.Add(id);
                S.Save();
                return Text("Added " + id + " to your collection");
            });
            On("POST", "/api/currency/buy-cloth", true, r =>
            {
                var entry = JObject.Parse(r.Text);
                var genId = (string)entry["genId"] ?? "";
                if (!S.cloths.TryGetValue(genId, out var g)) return NotFound("Generated cloth");
                var material = (string)entry["material"];
                var price = cat.PriceMap(g.clothId, (string)g.request["graphicsName"], (string)g.request["patternName"], material).Values.Sum();
                if (r.User.coins < price) return NotPaid();
                r.User.coins -= price;
                r.User.closet.Add(new WardrobeRecord { defaultClothId = g.clothId, genClothId = genId, contrastValue = (float?)entry["darkness"] ?? 0f, materialName = material });
                S.Save();
                return Json(new { coins = r.User.coins });
            });
            On("POST", "/api/currency/buy-gif", true, r =>
            {
                if (r.User.coins < cat.prices["gif"]) return NotPaid();
                r.User.coins -= cat.prices["gif"];
                S.Save();
                return Json(new { coins = r.User.coins });
            });

            // ---- GIFs ----
            On("POST", "/api/gif/save", false, r =>
            {
                var email = r.Field("email") ?? "";
                var file = r.File("data");
                if (!S.users.TryGetValue(email, out var u)) return NotFound("User");
                if (file == null) return Text("No file", 400);
                var folder = Path.Combine(S.DataFolder, "gifs", email);
                Directory.CreateDirectory(folder);
                var path = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + Path.GetFileName(r.Form.Files["data"].FileName ?? "output.gif"));
                File.WriteAllBytes(path, file);
                u.gifs.Add(path);
                S.Save();
                return Text("GIF saved");
            });
            On("POST", "/api/gif/email", true, r =>
            {
                if (r.User.gifs.Count == 0) return NotFound("GIF");
                S.Mail(r.Field("email") ?? r.User.email, "Your GIF", "Your GIF is attached: " + r.User.gifs.Last());
                return Text("GIF emailed");
            });

            // ---- Referral ----
            On("POST", "/api/referral/add", false, r =>
                cat.referralCodes.Contains(r.Field("referenceCode") ?? "") ? Text("Referral code added") : Text("Unknown referral code", 400));

            // ---- Image search (web detection) and the images it points at ----
            On("POST", "/v1/images:annotate", false, r =>
            {
                // Only the first entry of requests and the first entry of features are read, and
                // the feature type and any API key are ignored. The Vision API answers every
                // request in the batch with one response each.
                var request = JObject.Parse(r.Text)["requests"][0];
                // maxResults defaults to 10 and is capped at 10, so at most ten results come back.
                // The matches are not found by searching: every URL is built from the hex form of
                // the image's middle colour plus an index 0..max-1. Each URL points back at this
                // server's /images route.
                var max = Math.Min((int?)request["features"]?[0]?["maxResults"] ?? 10, 10);
                string hex;
                using (var img = Assets.Load(Convert.FromBase64String((string)request["image"]["content"])))
                    hex = Assets.Hex(Assets.MiddleColor(img));
                var root = r.C.Request.Scheme + "://" + r.C.Request.Host;
                var similar = Enumerable.Range(0, max).Select(i => new { url = root + "/images/" + hex + "-" + i + ".png" });
                // The reply holds only visuallySimilarImages, with no scores, entities or matching
                // pages, unlike a real web detection result.
                return Json(new { responses = new[] { new { webDetection = new { visuallySimilarImages = similar } } } });
            });
            On("GET", "/images/{name}", false, r =>
            {
                var parts = Path.GetFileNameWithoutExtension(r.Route("name")).Split('-');
                // Names that were not made by the annotate route are answered with 404. Such a
                // name fails the check for six hex digits, a dash and an integer.
                if (parts.Length != 2 || parts[0].Length != 6 || !int.TryParse(parts[1], out var n)
                    || !int.TryParse(parts[0], System.Globalization.NumberStyles.HexNumber, null, out _)) return NotFound("Image");
                // Each index lightens the colour a further twelfth toward white, so index 0 gives
                // the colour itself and index 6 gives it mixed halfway to white.
                var c = Assets.Mix(Assets.FromHex(parts[0]), new Rgba32(255, 255, 255, 255), n / 12f);
                return Png(Assets.Png(32, 32, (x, y) => c));
            });

            return app;
        }
    }
}
