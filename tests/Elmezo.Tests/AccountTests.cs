/*
 * xUnit tests that drive the account screens as a user would: each test boots the app through
 * TestApp, types into the pages' validated entries, taps their buttons or tappable labels, then
 * checks the page reached, the alert shown or the record stored. Reads of view-model and sign-in
 * state go through HeadlessPlatform.Invoke, so they run on the main-thread loop while the test
 * thread waits. Accounts are made with fresh random addresses, so records left by other tests
 * never match StoredUser's single-result lookup. Alerts are counted in UserDialogs.Shown before an
 * action, so only those it adds are read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using Elmezo.CustomControls;
using Elmezo.Entity;
using Elmezo.ViewModels;
using Elmezo.Views;
using FFImageLoading.Forms;
using Plugin.CloudFirestore;
using Plugin.FirebaseAuth;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;

namespace Elmezo.Tests
{
    /// <summary>
    /// The account flows through the pages' own controls: sign up, e-mail sent, forgot password, log in, create
    /// player, start when signed in, log out.
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// The one password every account here is made and signed in with; LogIn falls back to it
        /// when a test gives none.
        /// </summary>
        private const string Pw = "secret1";

        [Fact]
        public void CreateAccountStoresTheUserAndSendsVerification()
        {
            var email = NewEmail();
            // The leading space tests trimming: both the e-mail sent page and the stored record
            // must carry the address without it.
            var sent = SignUp(" " + email);

            Assert.Equal((email, "confirmation"), HeadlessPlatform.Invoke(() => (sent.Email, sent.Action)));
            var account = HeadlessPlatform.Invoke(() => CrossFirebaseAuth.Current.Instance.CurrentUser);
            Assert.True(account.IsEmailVerified);
            var stored = StoredUser(email);
            // A fresh user record holds the sign-in service's uid, 5 energy and no display name,
            // since no player exists yet.
            Assert.Equal((account.Uid, 5, (string)null), (stored.Uid, stored.Energy, stored.DisplayName));
        }

        [Fact]
        public void CreateAccountChecksRunInOrder()
        {
            // An address taken by an earlier sign-up; that sign-up leaves the app on the e-mail
            // sent page, so it is booted again.
            var taken = NewEmail();
            SignUp(taken);
            TestApp.Boot();
            TestApp.WaitForPage<LoginPage>();
            Tap("Sign up");
            TestApp.WaitForPage<CreateAccountPage>();
            // Each row fixes exactly the fault the previous alert named, so the rows show the
            // order of the checks: an empty repeat field is reported before the bad address, the
            // bad address before the mismatch, and the mismatch before the server rejects the
            // taken address in the last row.
            foreach (var (email, repeat, alert) in new[]
            {
                ("not an e-mail", "", "Please fill all the fields provided."),
                ("not an e-mail", "other", "Email is not valid."),
                (taken, "other", "Password does not match"),
                (taken, Pw, "The email address is already in use by another account."),
            })
            {
                Type("Email", email);
                Type("Password", Pw);
                Type("Repeat Password", repeat);
                Assert.Equal(alert, NextAlert(() => Tap("Create my Account")));
            }
            // No row got through, so the page never changed.
            Assert.IsType<CreateAccountPage>(TestApp.CurrentPage);
        }

        [Fact]
        public void EmailSentCountsDownResendsAndGoesBackToLogin()
        {
            // Signed out, so only the reset mail, not a verification of the current user, can be resent.
            var email = NewEmail();
            SignUp(email);
            var sent = ForgotPassword(email);
            // Dialog count before tapping, so the tap during the countdown can be shown to add
            // none.
            var shown = UserDialogs.Shown.Count;
            Tap("Resend Email");
            // Waiting until the counter reads 58 gives the tap time to act while the countdown is
            // seen to run.
            HeadlessPlatform.WaitUntil(() => sent.SecondsToRetry == 58, TimeSpan.FromSeconds(5));
            Assert.Equal(shown, UserDialogs.Shown.Count);

            // Resending works again only once the countdown ends, hence the 70-second limit
            // instead of the default 10.
            HeadlessPlatform.WaitUntil(() => sent.IsResendEmailEnabled, TimeSpan.FromSeconds(70), "the end of the countdown");
            Assert.Equal($"An email was sent to {email}.", NextAlert(() => Tap("Resend Email")));
            // A successful resend disables the button again for a new countdown.
            Assert.False(HeadlessPlatform.Invoke(() => sent.IsResendEmailEnabled));

            Tap("Back to Login");
            var login = TestApp.ViewModelOf<LoginPage, LoginPageViewModel>();
            // Back to Login hands the address on, so the login page's field is already filled in.
            Assert.Equal(email, HeadlessPlatform.Invoke(() => login.Email));
        }

        [Fact]
        public void ForgotPasswordSendsTheResetMailToAKnownAddressOnly()
        {
            var email = NewEmail();
            SignUp(email);
            // A fresh random address has no account, so the reset mail is refused and the page
            // stays.
            Assert.Equal("Email was not found. Please try again your different email.", NextAlert(() => ForgotPassword(NewEmail(), false)));
            Assert.IsType<ForgotPasswordPage>(TestApp.CurrentPage);

            // Spaces around the address are trimmed before the lookup and before it is passed on
            // to the e-mail sent page.
            Type("Email", $" {email} ");
            Tap("Send Reset Email");
            var sent = TestApp.ViewModelOf<EmailSentPage, EmailSentPageViewModel>();
            Assert.Equal((email, "reset"), HeadlessPlatform.Invoke(() => (sent.Email, sent.Action)));
        }

        [Fact]
        public void LogInLoadsTheSettingsAndOpensTheTabs()
        {
            var email = NewPlayer("Logger");
            // Booted offline, the login page starts without app settings; connectivity is restored
            // before signing in, so it is the login itself that loads them.
            TestApp.Boot(online: false);
            var vm = TestApp.ViewModelOf<LoginPage, LoginPageViewModel>();
            Assert.Null(HeadlessPlatform.Invoke(() => vm.AppConfiguration.AppSettings));
            TestApp.On(() => Connectivity.NetworkAccess = NetworkAccess.Internet);
            LogIn(email);
            AtTabs();
            Assert.NotNull(HeadlessPlatform.Invoke(() => vm.AppConfiguration.AppSettings));
            Assert.Equal("Logger", HeadlessPlatform.Invoke(() => vm.CurrentAppUser.CurrentPlayer.Nickname));
        }

        [Fact]
        public void LogInRefusesEmptyFieldsAndWrongCredentials()
        {
            var email = NewPlayer("Refused");
            TestApp.Boot();
            TestApp.WaitForPage<LoginPage>();
            // A password made of only a space counts as empty.
            Assert.Equal("Please fill all the fields provided.", NextAlert(() => LogIn(email, " ")));
            // A wrong password and an unknown address give the same message, and neither leaves
            // anyone signed in.
            Assert.Equal("Incorrect email or password.", NextAlert(() => LogIn(email, "wrong")));
            Assert.Equal("Incorrect email or password.", NextAlert(() => LogIn(NewEmail())));
            Assert.IsType<LoginPage>(TestApp.CurrentPage);
            Assert.Null(HeadlessPlatform.Invoke(() => CrossFirebaseAuth.Current.Instance.CurrentUser));
        }

        [Fact]
        public void LogInSendsUnverifiedAccountsToEmailSentAndNewOnesToCreatePlayer()
        {
            var unverified = NewUnverifiedAccount();
            TestApp.Boot();
            // The unverified account is sent to the e-mail sent page as a confirmation, after
            // which the sign-in service reports it verified.
            LogIn(unverified);
            var sent = TestApp.ViewModelOf<EmailSentPage, EmailSentPageViewModel>();
            Assert.Equal((unverified, "confirmation"), HeadlessPlatform.Invoke(() => (sent.Email, sent.Action)));
            Assert.True(HeadlessPlatform.Invoke(() => CrossFirebaseAuth.Current.Instance.CurrentUser.IsEmailVerified));

            // An account that finished sign-up but has no player goes to player creation instead.
            var playerless = NewEmail();
            SignUp(playerless);
            TestApp.Boot();
            LogIn(playerless);
            TestApp.WaitForPage<CreatePlayerPage>();
        }

        [Fact]
        public void LogInPageOtherWaysAndMailUs()
        {
            TestApp.Boot();
            TestApp.WaitForPage<LoginPage>();
            Assert.Equal("To implement soon!", NextAlert(() => Tap("Continue with Google")));
            Assert.Equal("To implement soon!", NextAlert(() => Tap("Continue with Facebook")));
            // Only entries added after the tap are searched, since DeviceLog keeps entries from
            // every earlier test; the mail link writes an Email entry there instead of opening an
            // app.
            var logged = DeviceLog.Entries.Count;
            Tap("Having trouble? E-mail us");
            HeadlessPlatform.WaitUntil(() => DeviceLog.Entries.Skip(logged).Any(e => e.StartsWith("Email: to=contact@kyubr.example")));
        }

        [Fact]
        public void CreatePlayerWithABuiltInAvatar()
        {
            var email = NewEmail();
            var vm = ToCreatePlayer(email);
            // A new player starts with the first built-in avatar.
            Assert.Equal("avatar1.png", HeadlessPlatform.Invoke(() => vm.PlayerAvatar));
            TapAvatar();
            var popup = TestApp.WaitForPage<AvatarSelectionPopUpPage>();
            // Nothing is rendered, so the collection makes no cells; one is built from its item
            // template, bound to the third avatar, given the collection as parent as a shown cell
            // would be, and its tap is sent by hand.
            TestApp.On(() =>
            {
                var avatars = TestApp.Views(popup).OfType<CollectionView>().Single();
                var cell = (View)avatars.ItemTemplate.CreateContent();
                cell.BindingContext = ((IList<string>)avatars.ItemsSource)[2];
                cell.Parent = avatars;
                cell.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(cell);
            });
            // Tapping an avatar closes the pop-up back to the player page, with index 2 chosen as
            // avatar3.png.
            TestApp.WaitForPage<CreatePlayerPage>();
            Assert.Equal("avatar3.png", HeadlessPlatform.Invoke(() => vm.PlayerAvatar));

            Type("Enter your name", "Player3");
            Tap("Go");
            AtTabs();
            var stored = StoredUser(email);
            // Both the nickname and the chosen built-in avatar's file name end up on the user
            // record.
            Assert.Equal(("Player3", "avatar3.png"), (stored.DisplayName, stored.PhotoUrl));
        }

        [Fact]
        public void CreatePlayerWithAPhotoUploadsIt()
        {
            // The stub screenshot, a blank PNG, is written to a temporary file to serve as the
            // camera picture.
            var picture = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}.png");
            using (var png = new ScreenshotResult().OpenReadAsync().Result)
            using (var file = File.Create(picture))
                png.CopyTo(file);
            var email = NewEmail();
            var vm = ToCreatePlayer(email);
            Type("Enter your name", "Photo1");
            // A photo that cannot be read for the upload is reported, and the page stays.
            var unreadable = new MemoryStream();
            unreadable.Dispose();
            TestApp.On(() => vm.OnNavigatedTo(new NavigationParameters { { "PhotoPath", picture }, { "Stream", unreadable } }));
            Assert.Equal("Something went wrong.", NextAlert(() => Tap("Go")));
            Assert.IsType<CreatePlayerPage>(TestApp.CurrentPage);
            try
            {
                // The variable is process-wide, so it is cleared in finally to keep the camera
                // picture out of other tests even when an assertion here fails.
                Environment.SetEnvironmentVariable("DEVICE_CAMERA_PICTURE", picture);
                TapAvatar();
                TestApp.WaitForPage<AvatarSelectionPopUpPage>();
                // Cancelling the option sheet leaves the pop-up open; the camera is not taken.
                Tap("Select photo");
                TestApp.WaitForDialog("Select option").Tap("Cancel");
                // Cancelling produces nothing to wait for, so the test pauses briefly and then
                // checks that the pop-up is still current.
                System.Threading.Thread.Sleep(500);
                Assert.IsType<AvatarSelectionPopUpPage>(TestApp.CurrentPage);
                Tap("Select photo");
                TestApp.WaitForDialog("Select option").Tap("Pick Photo");
                TestApp.WaitForPage<CreatePlayerPage>();
            }
            finally
            {
                Environment.SetEnvironmentVariable("DEVICE_CAMERA_PICTURE", null);
            }
            // The picked photo becomes the avatar as a local file path whose bytes equal the
            // picture's.
            Assert.Equal(File.ReadAllBytes(picture), File.ReadAllBytes(HeadlessPlatform.Invoke(() => vm.PlayerAvatar)));

            Tap("Go");
            AtTabs();
            var stored = StoredUser(email);
            // The upload is named after the user's id and its URL is a file URL here, so the
            // stored bytes can be compared with the picture's; the player's avatar then holds that
            // same URL.
            Assert.EndsWith($"/ProfileImages/{stored.Id}.jpg", stored.PhotoUrl);
            Assert.Equal(File.ReadAllBytes(picture), File.ReadAllBytes(new Uri(stored.PhotoUrl).LocalPath));
            Assert.Equal(stored.PhotoUrl, HeadlessPlatform.Invoke(() => vm.CurrentAppUser.CurrentPlayer.Avatar));
        }

        [Fact]
        public void CreatePlayerNicknameRules()
        {
            var email = NewEmail();
            ToCreatePlayer(email);
            const string rule = "Nickname should be 3-30 characters and does not contain any special character.";
            // Each case breaks one rule: a blank name, two characters (below 3), an underscore,
            // and 31 characters (above 30).
            foreach (var (nickname, alert) in new[] { (" ", "Please enter your nickname."), ("ab", rule), ("a_b", rule), (new string('a', 31), rule) })
            {
                Type("Enter your name", nickname);
                Assert.Equal(alert, NextAlert(() => Tap("Go")));
            }
            Assert.IsType<CreatePlayerPage>(TestApp.CurrentPage);
            // No rejected nickname reached the stored record.
            Assert.Null(StoredUser(email).DisplayName);

            // The field itself says the same when it is left.
            TestApp.On(() =>
            {
                // No renderer sets focus, so IsFocused is raised and dropped through
                // SetValueFromRenderer; the drop is what runs the field's check on the
                // two-character text.
                var field = TestApp.Views(TestApp.CurrentPage).OfType<CustomEntryWithValidation>().Single();
                field.Entry.Text = "ab";
                field.Entry.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                field.Entry.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                Assert.Contains("Nickname should be 3-30 characters", TestApp.Views(field).OfType<Label>().Select(l => l.Text));
            });
        }

        [Fact]
        public void StartWhenSignedInRoutesByAccount()
        {
            // Three starts with a kept session: an account with a player opens the tabs, one
            // without a player opens player creation, and an unverified one is signed out back to
            // the login page.
            var email = NewPlayer("Starter");
            BootSignedIn(email);
            AtTabs();
            Assert.Equal("Starter", HeadlessPlatform.Invoke(() => ((ViewModelBase)TestApp.CurrentPage.BindingContext).CurrentAppUser.CurrentPlayer.Nickname));

            var playerless = NewEmail();
            SignUp(playerless);
            BootSignedIn(playerless);
            TestApp.WaitForPage<CreatePlayerPage>();

            var unverified = NewUnverifiedAccount();
            BootSignedIn(unverified);
            TestApp.WaitForPage<LoginPage>();
            Assert.Null(HeadlessPlatform.Invoke(() => CrossFirebaseAuth.Current.Instance.CurrentUser));
        }

        [Fact]
        public void LogOutFromProfileOrSettingsAfterConfirming()
        {
            var email = NewPlayer("Leaver");
            // The same logout runs once from the profile page and once from its settings page,
            // each from a fresh signed-in start.
            foreach (var fromSettings in new[] { false, true })
            {
                BootSignedIn(email);
                AtTabs();
                // Closes the welcome pop-up that comes over the tabs.
                Tap("It's okay, I understand");
                // The second tab, which the next line expects to be the profile page, is selected
                // by setting CurrentPage rather than by tapping the tab bar.
                TestApp.On(() => { var tabs = (TabbedPage)Application.Current.MainPage; tabs.CurrentPage = tabs.Children[1]; });
                var profile = TestApp.ViewModelOf<ProfilePage, ProfilePageViewModel>();
                if (fromSettings)
                {
                    // The profile page's settings icon runs this command; ProfileTests taps the icon itself.
                    TestApp.Run(profile.NavigateToSettingPageCommand);
                    TestApp.WaitForPage<SettingsPage>();
                }
                Tap("Log out");
                // Declining keeps the session and the page.
                TestApp.WaitForDialog("Are you sure you want to log out?").Tap("No, stay logged in");
                Assert.NotNull(HeadlessPlatform.Invoke(() => CrossFirebaseAuth.Current.Instance.CurrentUser));
                Assert.IsType(fromSettings ? typeof(SettingsPage) : typeof(ProfilePage), TestApp.CurrentPage);

                // Count before tapping, so the confirm dialog is the first one added.
                var shown = UserDialogs.Shown.Count;
                Tap("Log out");
                HeadlessPlatform.WaitUntil(() => UserDialogs.Shown.Count > shown);
                UserDialogs.Shown[shown].Tap("Yes, log out");
                TestApp.WaitForPage<LoginPage>();
                Assert.Null(HeadlessPlatform.Invoke(() => CrossFirebaseAuth.Current.Instance.CurrentUser));
            }
        }

        // ---- helpers ----

        private static string NewEmail() => $"{Guid.NewGuid():N}@mail.example";

        /// <summary>
        /// Looks the record up by its Email field; Single fails on none or several matches, which
        /// fresh addresses prevent. Invoke returns the query's task started on the main thread, and
        /// Result waits for it on the test thread.
        /// </summary>
        private static User StoredUser(string email) => HeadlessPlatform.Invoke(() =>
            CrossCloudFirestore.Current.Instance.Collection("Users").WhereEqualsTo("Email", email).GetAsync()).Result.ToObjects<User>().Single();

        /// <summary>Types into the field of the current page with that title or placeholder.</summary>
        private static void Type(string field, string text) => TestApp.On(() =>
            TestApp.Views(TestApp.CurrentPage).OfType<CustomEntryWithValidation>().Single(e => e.Title == field || e.Placeholder == field).Entry.Text = text);

        /// <summary>Taps the button showing the text, else the nearest tappable view around the label showing it.</summary>
        private static void Tap(string text) => TestApp.On(() =>
        {
            var views = TestApp.Views(TestApp.CurrentPage).ToList();
            // An exact button text wins; otherwise a label matches on its whole text or on any
            // trimmed span, which finds a link inside formatted text, and First throws when
            // nothing matches.
            var button = views.OfType<Button>().FirstOrDefault(b => b.Text == text);
            if (button != null)
                button.SendClicked();
            else
                TapAround(views.OfType<Label>().First(l => l.Text == text || l.FormattedText?.Spans.Any(s => s.Text.Trim() == text) == true));
        });

        private static void TapAround(Element view)
        {
            // Climbs from the label through its parents to the first view carrying a tap
            // recognizer, which must have exactly one.
            while (!(view is View tappable && tappable.GestureRecognizers.OfType<TapGestureRecognizer>().Any()))
                view = view.Parent;
            ((View)view).GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped((View)view);
        }

        /// <summary>
        /// The page's single CachedImage is the avatar; the tap goes to its nearest tappable
        /// ancestor.
        /// </summary>
        private static void TapAvatar() => TestApp.On(() => TapAround(TestApp.Views(TestApp.CurrentPage).OfType<CachedImage>().Single()));

        /// <summary>Does the action and gives the message of the one alert it shows.</summary>
        private static string NextAlert(Action action)
        {
            // Only alerts added after the action count; the wait uses the default 10 seconds, and
            // Single fails if the action showed two.
            var shown = UserDialogs.Shown.Count;
            action();
            HeadlessPlatform.WaitUntil(() => UserDialogs.Shown.Count > shown, what: "an alert");
            return UserDialogs.Shown.Skip(shown).Single().Message;
        }

        /// <summary>An account made on the sign-in service only, as if its sign-up had stopped before the mail.</summary>
        private static string NewUnverifiedAccount()
        {
            // Created and waited for inside TestApp.On, so the account exists before the address
            // is returned.
            var email = NewEmail();
            TestApp.On(() => CrossFirebaseAuth.Current.Instance.CreateUserWithEmailAndPasswordAsync(email, Pw).Wait());
            return email;
        }

        /// <summary>Boots with the account signed in, as a phone keeps the session between starts.</summary>
        private static void BootSignedIn(string email) =>
            TestApp.Boot(_ => CrossFirebaseAuth.Current.Instance.SignInWithEmailAndPasswordAsync(email, Pw).Wait());

        /// <summary>Creates the account through the sign-up page; ends on the e-mail sent page.</summary>
        private static EmailSentPageViewModel SignUp(string email)
        {
            // Each sign-up boots first, so it starts from the login page whatever earlier steps
            // left open.
            TestApp.Boot();
            TestApp.WaitForPage<LoginPage>();
            Tap("Sign up");
            TestApp.WaitForPage<CreateAccountPage>();
            Type("Email", email);
            Type("Password", Pw);
            Type("Repeat Password", Pw);
            Tap("Create my Account");
            return TestApp.ViewModelOf<EmailSentPage, EmailSentPageViewModel>();
        }

        /// <summary>From a fresh start, asks for a password reset mail; ends on the e-mail sent page when sent.</summary>
        private static EmailSentPageViewModel ForgotPassword(string email, bool sent = true)
        {
            TestApp.Boot();
            TestApp.WaitForPage<LoginPage>();
            Tap("Forgot password?");
            TestApp.WaitForPage<ForgotPasswordPage>();
            Type("Email", email);
            Tap("Send Reset Email");
            // A refused address leaves the forgot password page open, so there is no e-mail sent
            // page to wait for.
            return sent ? TestApp.ViewModelOf<EmailSentPage, EmailSentPageViewModel>() : null;
        }

        private static void LogIn(string email, string password = Pw)
        {
            // Does not boot: callers have already booted or have come back to this page.
            TestApp.WaitForPage<LoginPage>();
            Type("Email", email);
            Type("Password", password);
            Tap("Sign in");
        }

        /// <summary>Signs up, goes back to login and logs in; ends on the player page.</summary>
        private static CreatePlayerPageViewModel ToCreatePlayer(string email)
        {
            SignUp(email);
            // SignUp ends on the e-mail sent page; this returns to login with the address kept,
            // and LogIn types it again along with the password.
            Tap("Back to Login");
            LogIn(email);
            return TestApp.ViewModelOf<CreatePlayerPage, CreatePlayerPageViewModel>();
        }

        /// <summary>An account with a player, made through the app's pages.</summary>
        private static string NewPlayer(string nickname)
        {
            var email = NewEmail();
            ToCreatePlayer(email);
            Type("Enter your name", nickname);
            Tap("Go");
            AtTabs();
            return email;
        }

        /// <summary>The main tabs, opened as just started: the welcome popup comes over them.</summary>
        private static void AtTabs()
        {
            // The welcome pop-up appearing shows that the tabs are up; MainPage must then be the
            // tabbed page under it.
            TestApp.WaitForPage<CarePopUpPage>();
            TestApp.On(() => Assert.IsType<MainTabbedPage>(Application.Current.MainPage));
        }
    }
}
