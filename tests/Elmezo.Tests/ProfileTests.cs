/*
 * Drives the running app headlessly through xUnit facts that sign a user in, walk the main tabs
 * and every page under the profile tab, and check labels, stored Firestore documents, preferences
 * and the device log. Each helper runs its UI work on the UI thread through TestApp.On or
 * HeadlessPlatform.Invoke, then blocks in a WaitForPage or WaitUntil poll until the navigation or
 * side effect shows up. Helpers read TestApp.CurrentPage, so each call must follow the end of the
 * previous navigation. Log entries and shown dialogs are counted before an action, so only what
 * that action added can match.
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
using FFImageLoading.Svg.Forms;
using Plugin.CloudFirestore;
using Plugin.FirebaseAuth;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;

namespace Elmezo.Tests
{
    /// <summary>The main tabs and everything under the profile tab, after a login.</summary>
    public class ProfileTests
    {
        /// <summary>
        /// Gives each fact a signed-in user named Racer1 with no country unless the fact passes its
        /// own values to check.
        /// </summary>
        private static User SignIn(string nickname = "Racer1", string country = null) => TestApp.SignIn(nickname, country: country);

        /// <summary>Closes the welcome pop-up with a tap beside it and selects the profile tab.</summary>
        private static ProfilePageViewModel OpenProfileTab()
        {
            // The welcome pop-up covers the tabs right after login, so it has to be dismissed
            // before any tab can be selected.
            TestApp.On(() => ((PopupPage)TestApp.CurrentPage).TapBackground());
            TestApp.WaitForPage<PlayOptionsPage>();
            // Index 1 is the profile tab, since the first fact checks that the tabs hold play
            // options first and profile second.
            TestApp.On(() => { var tabs = (TabbedPage)Application.Current.MainPage; tabs.CurrentPage = tabs.Children[1]; });
            // The view model is returned so a fact can read its state after a save without
            // reloading the page.
            return TestApp.ViewModelOf<ProfilePage, ProfilePageViewModel>();
        }

        /// <summary>The views of the page the user sees.</summary>
        private static T[] Find<T>() where T : Element => HeadlessPlatform.Invoke(() => TestApp.Views(TestApp.CurrentPage).OfType<T>().ToArray());

        /// <summary>
        /// Labels with no text add null entries, which the Contains checks against real strings
        /// never match.
        /// </summary>
        private static string[] Texts() => Find<Label>().Select(label => label.Text).ToArray();

        /// <summary>Taps the button or the tappable view that shows the text.</summary>
        private static void Tap(string text) => TestApp.On(() =>
        {
            // First throws when no label or button shows exactly this text, so a missing or
            // reworded caption fails the fact right here.
            Element view = TestApp.Views(TestApp.CurrentPage).First(e => (e as Label)?.Text == text || (e as Button)?.Text == text);
            if (view is Button button) { button.SendClicked(); return; }
            // A label usually sits inside a layout that owns the tap recognizer, so parents are
            // walked until one has it; a view with no tappable ancestor ends in an exception.
            while (!((View)view).GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                view = view.Parent;
            var tap = ((View)view).GestureRecognizers.OfType<TapGestureRecognizer>().First();
            // The recognizer's command runs directly with its parameter, which is what a real tap
            // would trigger.
            tap.Command.Execute(tap.CommandParameter);
        });

        private static void Open<TPage>(string text) where TPage : Page
        {
            Tap(text);
            // Tapping only starts navigation, so the wait is what makes the next step see the new
            // page.
            TestApp.WaitForPage<TPage>();
        }

        private static void Back<TPage>() where TPage : Page
        {
            // The command is read from the current page's view model on the UI thread, run by
            // TestApp.Run, and the wait confirms the expected previous page is back on top.
            TestApp.Run(HeadlessPlatform.Invoke(() => ((ViewModelBase)TestApp.CurrentPage.BindingContext).GoBackCommand));
            TestApp.WaitForPage<TPage>();
        }

        private static void CloseAndWait<TPage>() where TPage : Page
        {
            // Tapping beside a pop-up closes it, and the wait names the page that should then be
            // current.
            TestApp.On(() => ((PopupPage)TestApp.CurrentPage).TapBackground());
            TestApp.WaitForPage<TPage>();
        }

        /// <summary>Taps the text and waits for the browser or mail composer to open what is expected.</summary>
        private static void Opens(string text, string logged)
        {
            // With, say, 4 entries before the tap, Skip(4) looks only at entries 5 onward, so a
            // link opened earlier in the same fact cannot satisfy the wait.
            var before = DeviceLog.Entries.Count;
            Tap(text);
            HeadlessPlatform.WaitUntil(() => DeviceLog.Entries.Skip(before).Any(entry => entry.Contains(logged)), what: logged);
        }

        /// <summary>
        /// Reads the user's document straight from the Users collection, keyed by the id's string
        /// form, and blocks on the result, so saved fields are checked in storage rather than on
        /// screen.
        /// </summary>
        private static User StoredUser(Guid id) => HeadlessPlatform.Invoke(() =>
            CrossCloudFirestore.Current.Instance.Collection("Users").Document(id.ToString()).GetAsync()).Result.ToObject<User>();

        /// <summary>
        /// Fields are found by their title; First throws when no field carries it.
        /// </summary>
        private static CustomEntryWithValidation Field(string title) => Find<CustomEntryWithValidation>().First(field => field.Title == title);

        /// <summary>Types into a field and leaves it, as the platform reports focus.</summary>
        private static string Type(string title, string text) => HeadlessPlatform.Invoke(() =>
        {
            var field = Field(title);
            // IsFocused is read-only, so focus is set and cleared through the renderer key the
            // platform itself would use.
            field.Entry.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            field.Entry.Text = text;
            field.Entry.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            // HasError is read after focus is cleared; its message is the last label inside the
            // field, and null means the typed text passed.
            return field.HasError ? TestApp.Views(field).OfType<Label>().Last().Text : null;
        });

        /// <summary>Saves the edit page and gives the message of the dialog it shows.</summary>
        private static string Save()
        {
            // Counting dialogs first makes the wait end only on a dialog raised by this save, and
            // the newest one's message is returned.
            var before = UserDialogs.Shown.Count;
            Tap("Save");
            HeadlessPlatform.WaitUntil(() => UserDialogs.Shown.Count > before, what: "a dialog after saving");
            return UserDialogs.Shown.Last().Message;
        }

        [Fact]
        public void LoginOpensBothTabsAndTheWelcomePopUp()
        {
            SignIn("Welcome1");
            TestApp.On(() =>
            {
                // After login the main page is the tabbed page, each tab a navigation page whose
                // root page type is compared in order.
                var tabs = (MainTabbedPage)Application.Current.MainPage;
                Assert.Equal(new[] { typeof(PlayOptionsPage), typeof(ProfilePage) },
                    tabs.Children.Select(tab => ((NavigationPage)tab).RootPage.GetType()));
            });
            // The greeting is a formatted label, so its text lives in spans; labels without
            // formatted text add an empty list instead of null.
            Assert.Contains(Find<Label>().SelectMany(label => label.FormattedText?.Spans ?? new List<Span>()), span => span.Text == "Hello Welcome1,");
            // Here the pop-up is closed with its own button rather than a tap beside it, and
            // either way leads back to play options.
            Tap("It's okay, I understand");
            TestApp.WaitForPage<PlayOptionsPage>();
        }

        [Fact]
        public void PlayOptionsOpenTheRoomPagesAndTheCommunityLinks()
        {
            SignIn();
            CloseAndWait<PlayOptionsPage>();
            // The rooms page is reached by running this command, so its view model is taken while
            // play options is showing.
            var play = TestApp.ViewModelOf<PlayOptionsPage, PlayOptionsPageViewModel>();
            Open<CreateRoomPage>("Create Room");
            Back<PlayOptionsPage>();
            Open<JoinRoomOptionsPopUpPage>("Join Room");
            CloseAndWait<PlayOptionsPage>();
            TestApp.Run(play.NavigateToRoomsPageCommand);
            TestApp.WaitForPage<RoomsPage>();
            Back<PlayOptionsPage>();
            // Each link is checked by the browser entry it writes to the device log, matched by
            // its prefix.
            Opens("Join our Discord server", "Browser: https://discord.gg/");
            Opens("Follow us on Facebook", "Browser: https://www.facebook.com/");
        }

        [Fact]
        public void ProfileTabShowsTheUserAndOpensItsPages()
        {
            var user = SignIn("Shown1", "Sweden");
            OpenProfileTab();
            Assert.Contains("Shown1", Texts());
            Assert.Contains(user.Email, Texts());
            // The country Sweden is shown as the flag file se.png in the page's only SVG image.
            Assert.Equal("se.png", HeadlessPlatform.Invoke(() => ((FileImageSource)Find<SvgCachedImage>().Single().Source).File));
            Open<EditProfilePage>("Edit my profile");
            Back<ProfilePage>();
            Open<TimerSettingsPage>("Timer behavior and appearance");
            Back<ProfilePage>();
            Open<DonationPage>("Support us");
            Back<ProfilePage>();
            Open<AcknowledgementsPage>("Acknowledgements");
            Back<ProfilePage>();
            Open<AboutPage>("About and feedback");
            Back<ProfilePage>();
            // The issue report is matched by its version line, which ends in a newline.
            Opens("Report an issue", $"App Version: {VersionTracking.CurrentVersion}\n");
            Assert.Contains("v" + VersionTracking.CurrentVersion, Texts());
            Tap("Log out");
            TestApp.WaitForDialog("Are you sure you want to log out?").Tap("Yes, log out");
            TestApp.WaitForPage<LoginPage>();
            // Besides the login page showing, the auth plugin must report no signed-in user.
            Assert.Null(CrossFirebaseAuth.Current.Instance.CurrentUser);
        }

        [Fact]
        public void SettingsPageOpensItsPagesReportsAndLogsOut()
        {
            SignIn();
            OpenProfileTab();
            // The settings page opens from the label showing this glyph in the profile tab.
            Open<SettingsPage>("\uf013");
            Assert.Contains("v" + VersionTracking.CurrentVersion, Texts());
            // Each pair is a caption and the page type it must open; the type is compared at run
            // time because Open needs a compile-time type.
            foreach (var (text, page) in new[] { ("Edit my profile", typeof(EditProfilePage)), ("Timer behavior and appearance", typeof(TimerSettingsPage)),
                ("Acknowledgements", typeof(AcknowledgementsPage)), ("About and feedback", typeof(AboutPage)) })
            {
                Tap(text);
                HeadlessPlatform.WaitUntil(() => TestApp.CurrentPage.GetType() == page, what: page.Name);
                Back<SettingsPage>();
            }
            Opens("Report an issue", "Email: to=support@mail.example subject=Kyubr App - Issue body=--- Describe your issue here ---");
            Tap("Log out");
            TestApp.WaitForDialog("Are you sure you want to log out?").Tap("No, stay logged in");
            // The pause gives a logout started by mistake time to navigate, so the wait below
            // confirms the page stayed on settings.
            System.Threading.Thread.Sleep(200);
            TestApp.WaitForPage<SettingsPage>();
            Tap("Log out");
            TestApp.WaitForDialog("Are you sure you want to log out?").Tap("Yes, log out");
            TestApp.WaitForPage<LoginPage>();
        }

        [Fact]
        public void EditProfileSavesAvatarCountryNicknameAndWcaId()
        {
            var user = SignIn("Before1");
            var profile = OpenProfileTab();
            Open<EditProfilePage>("Edit my profile");
            var edit = TestApp.ViewModelOf<EditProfilePage, EditProfilePageViewModel>();
            TestApp.Run(edit.SelectAvatarCommand);
            var avatars = TestApp.ViewModelOf<AvatarSelectionPopUpPage, AvatarSelectionPopUpPageViewModel>();
            // The avatar pop-up offers twelve avatars, and one is picked by passing its file name
            // to the command.
            Assert.Equal(12, HeadlessPlatform.Invoke(() => avatars.Avatars.Count));
            TestApp.Run(avatars.PickAvatarCommand, "avatar3.png");
            TestApp.WaitForPage<EditProfilePage>();
            TestApp.Run(edit.SelectCountryCommand);
            var countries = TestApp.ViewModelOf<CountrySelectionPopUpPage, CountrySelectionPopUpPageViewModel>();
            // Typing into the pop-up's Country field filters the list; "swe" must leave exactly
            // one country, or Single throws.
            Type("Country", "swe");
            TestApp.Run(countries.SelectCountryCommand, HeadlessPlatform.Invoke(() => countries.Countries.Single()));
            TestApp.WaitForPage<EditProfilePage>();
            // Null from Type means the field showed no validation error for the new value.
            Assert.Null(Type("Nickname", "After1"));
            Assert.Null(Type("WCA ID", "2010ABCD01"));

            Assert.Equal("Profile was saved successfully.", Save());
            TestApp.WaitForPage<ProfilePage>();
            var stored = StoredUser(user.Id);
            // One tuple comparison checks every saved field at once, including the email, which
            // must stay unchanged.
            Assert.Equal(("After1", "avatar3.png", "Sweden", "2010ABCD01", user.Email), (stored.DisplayName, stored.PhotoUrl, stored.Country, stored.WcaId, stored.Email));
            TestApp.On(() =>
            {
                // The profile view model kept from before the edit must already hold the new
                // nickname and avatar.
                Assert.Equal("After1", profile.CurrentAppUser.CurrentPlayer.Nickname);
                Assert.Equal("avatar3.png", profile.CurrentAppUser.CurrentPlayer.Avatar);
            });
            Assert.Contains("After1", Texts());
            Assert.Contains("2010ABCD01", Texts());
            // The avatar is the first cached image that is not the SVG flag, and the flag still
            // shows Sweden.
            Assert.Equal("avatar3.png", HeadlessPlatform.Invoke(() => ((FileImageSource)Find<CachedImage>().First(image => !(image is SvgCachedImage)).Source).File));
            Assert.Equal("se.png", HeadlessPlatform.Invoke(() => ((FileImageSource)Find<SvgCachedImage>().Single().Source).File));
        }

        [Fact]
        public void EditProfileUploadsAPhoto()
        {
            var user = SignIn();
            OpenProfileTab();
            Open<EditProfilePage>("Edit my profile");
            var edit = TestApp.ViewModelOf<EditProfilePage, EditProfilePageViewModel>();
            // A unique temp file name keeps concurrent runs from sharing a picture.
            var picture = Path.Combine(Path.GetTempPath(), $"photo-{Guid.NewGuid():N}.jpg");
            File.WriteAllBytes(picture, new byte[] { 1, 2, 3, 4 });
            // A photo that cannot be read for the upload is reported, and the page stays.
            var unreadable = new MemoryStream();
            // A disposed stream cannot be read, so the upload fails while the photo path still
            // looks valid.
            unreadable.Dispose();
            // The path and stream are handed over through OnNavigatedTo, the same way a page
            // returning a photo would pass them.
            TestApp.On(() => edit.OnNavigatedTo(new NavigationParameters { { "PhotoPath", picture }, { "Stream", unreadable } }));
            Assert.Equal("Something went wrong.", Save());
            Assert.IsType<EditProfilePage>(TestApp.CurrentPage);
            // The picture path is set before picking a photo and cleared in finally so later facts
            // do not inherit it.
            Environment.SetEnvironmentVariable("DEVICE_CAMERA_PICTURE", picture);
            try
            {
                TestApp.Run(edit.SelectAvatarCommand);
                TestApp.WaitForPage<AvatarSelectionPopUpPage>();
                Tap("Select photo");
                TestApp.WaitForDialog("Select option").Tap("Pick Photo");
                TestApp.WaitForPage<EditProfilePage>();
                Assert.Equal("Profile was saved successfully.", Save());
            }
            finally
            {
                Environment.SetEnvironmentVariable("DEVICE_CAMERA_PICTURE", null);
            }
            TestApp.WaitForPage<ProfilePage>();
            var url = new Uri(StoredUser(user.Id).PhotoUrl);
            // The stored photo URL ends with ProfileImages and the user id, and its local path
            // holds exactly the four bytes written.
            Assert.EndsWith($"ProfileImages/{user.Id}.jpg", url.AbsolutePath);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(url.LocalPath));
        }

        [Fact]
        public void CountryListIsSearchableAndTheCountryCanBeCleared()
        {
            var user = SignIn("Cleared1", "Sweden");
            OpenProfileTab();
            Open<EditProfilePage>("Edit my profile");
            var edit = TestApp.ViewModelOf<EditProfilePage, EditProfilePageViewModel>();
            Assert.Equal("Sweden", HeadlessPlatform.Invoke(() => Field("Country").Entry.Text));
            TestApp.Run(edit.SelectCountryCommand);
            var countries = TestApp.ViewModelOf<CountrySelectionPopUpPage, CountrySelectionPopUpPageViewModel>();
            // Reads the list afresh on each call, since the filter replaces it while typing.
            string[] Names() => HeadlessPlatform.Invoke(() => countries.Countries.Select(country => country.name).ToArray());
            var all = Names();
            // More than 240 names shows the list starts unfiltered.
            Assert.True(all.Length > 240);
            // The query is upper case, yet Finland matches and every remaining name contains
            // "land", so the filter ignores case.
            Type("Country", "LAND");
            Assert.Contains("Finland", Names());
            Assert.All(Names(), name => Assert.Contains("land", name.ToLowerInvariant()));
            // A query of only whitespace brings back the full list in its original order.
            Type("Country", " ");
            Assert.Equal(all, Names());
            CloseAndWait<EditProfilePage>();
            // Clearing empties the Country field, and after the save the stored country is null
            // and the flag's frame is hidden.
            TestApp.Run(edit.ClearCountryCommand);
            Assert.True(string.IsNullOrEmpty(HeadlessPlatform.Invoke(() => Field("Country").Entry.Text)));
            Assert.Equal("Profile was saved successfully.", Save());
            TestApp.WaitForPage<ProfilePage>();
            Assert.Null(StoredUser(user.Id).Country);
            Assert.False(HeadlessPlatform.Invoke(() => ((Frame)Find<SvgCachedImage>().Single().Parent).IsVisible));
        }

        [Fact]
        public void NicknameMustBe3To30LettersOrDigitsAndSavingNeedsTheInternet()
        {
            var user = SignIn("Valid1");
            OpenProfileTab();
            Open<EditProfilePage>("Edit my profile");
            const string rule = "Nickname should be 3-30 characters and does not contain any special character.";
            // Each tuple gives a nickname, the message expected under the field and the dialog
            // expected on save; "ab" is 2 characters, 31 a's are over 30, "bad name" holds a
            // space, and the empty nickname shows no field message.
            foreach (var (nickname, field, alert) in new[] { ("", null, "Please enter your nickname."), ("ab", "Nickname should be 3-30 characters", rule),
                (new string('a', 31), "Nickname should be 3-30 characters", rule), ("bad name", "Only letters and numbers are allowed", rule) })
            {
                Assert.Equal(field, Type("Nickname", nickname));
                Assert.Equal(alert, Save());
            }
            // Both IDs fail: the first has a digit where the fourth letter should be, the second
            // one digit too few; an empty ID is accepted.
            Assert.Equal("WCA ID is not valid", Type("WCA ID", "2010ABC001"));
            Assert.Equal("WCA ID is not valid", Type("WCA ID", "2010ABCD1"));
            Assert.Null(Type("WCA ID", ""));
            Assert.Null(Type("Nickname", "abc"));
            // Network access is switched off for one save and restored in finally so later facts
            // keep the internet.
            TestApp.On(() => Connectivity.NetworkAccess = NetworkAccess.None);
            try
            {
                Assert.Equal("Please check your internet connection and try again.", Save());
            }
            finally
            {
                TestApp.On(() => Connectivity.NetworkAccess = NetworkAccess.Internet);
            }
            // The failed save must leave the stored nickname as it was; the edit page stays open
            // for the retry.
            Assert.Equal("Valid1", StoredUser(user.Id).DisplayName);
            TestApp.WaitForPage<EditProfilePage>();
            Assert.Equal("Profile was saved successfully.", Save());
            TestApp.WaitForPage<ProfilePage>();
            Assert.Equal("abc", StoredUser(user.Id).DisplayName);
        }

        [Fact]
        public void TimerSettingsKeepTheSwitchesAndTheTextSizes()
        {
            SignIn();
            OpenProfileTab();
            try
            {
                Open<TimerSettingsPage>("Timer behavior and appearance");
                // Each switch state is read on the UI thread; by the preference check below, index
                // 0 is hold to start and index 2 is manual time input.
                bool[] Toggled() => Find<Switch>().Select(toggle => HeadlessPlatform.Invoke(() => toggle.IsToggled)).ToArray();
                Assert.Equal(new[] { true, true, false }, Toggled());
                TestApp.On(() => { Find<Switch>()[0].IsToggled = false; Find<Switch>()[2].IsToggled = true; });
                // Toggling writes the preferences at once, before the page is left.
                Assert.Equal((false, true), (Preferences.Get("IsHoldToStart", true), Preferences.Get("IsManualTimeInput", false)));
                Back<ProfilePage>();
                Open<TimerSettingsPage>("Timer behavior and appearance");
                // Reopening the page shows the switches as the preferences now hold them.
                Assert.Equal(new[] { false, true, true }, Toggled());

                // Each tuple gives the row caption, preference key, slider minimum, maximum,
                // starting value and the new size to set.
                foreach (var (row, key, min, max, start, size) in new[] { ("Time text size", "TimerTextSize", 30, 120, 55, 80), ("Scramble text size", "ScrambleTextSize", 14, 30, 14, 20) })
                {
                    Open<TimerTextSettingsPopUpPage>(row);
                    TestApp.On(() =>
                    {
                        var slider = Find<Slider>().Single();
                        Assert.Equal((min, max, start), ((int)slider.Minimum, (int)slider.Maximum, (int)slider.Value));
                        slider.Value = size;
                        // Moving the slider alone does not store the value; it is written once the
                        // drag completes.
                        Assert.Equal(start, Preferences.Get(key, start));
                        ((ISliderController)slider).SendDragCompleted();
                    });
                    Assert.Equal(size, Preferences.Get(key, 0));
                    CloseAndWait<TimerSettingsPage>();
                    // Back on the settings page, the new size shows in a label.
                    Assert.Contains(size.ToString(), Texts());
                }
            }
            finally
            {
                // Preferences outlive a fact, so the defaults are written back whether the fact
                // passed or not.
                Preferences.Set("IsHoldToStart", true);
                Preferences.Set("IsManualTimeInput", false);
                Preferences.Set("TimerTextSize", 55);
                Preferences.Set("ScrambleTextSize", 14);
            }
        }

        [Fact]
        public void AboutAcknowledgementsAndDonationOpenTheirLinks()
        {
            SignIn();
            OpenProfileTab();
            Open<AboutPage>("About and feedback");
            Assert.Contains(VersionTracking.CurrentVersion, Texts());
            Opens("Rate on Google Play", "Browser: https://play.google.com/store/apps/details?id=");
            Opens("Feedback", "Email: to=feedback@mail.example subject=Kyubr App Feedback");
            Back<ProfilePage>();
            Open<AcknowledgementsPage>("Acknowledgements");
            var credits = TestApp.ViewModelOf<AcknowledgementsPage, AcknowledgementsPageViewModel>();
            // The fourth of the thirteen entries is selected through the command, and its own link
            // must appear as a browser entry.
            var credit = HeadlessPlatform.Invoke(() => credits.Acknowlegements[3]);
            Assert.Equal(13, HeadlessPlatform.Invoke(() => credits.Acknowlegements.Count));
            var before = DeviceLog.Entries.Count;
            TestApp.Run(credits.SelectAcknowledgementCommand, credit);
            HeadlessPlatform.WaitUntil(() => DeviceLog.Entries.Skip(before).Contains("Browser: " + credit.Link), what: credit.Link);
            Back<ProfilePage>();
            Open<DonationPage>("Support us");
            Opens("Donate with PayPal", "Browser: https://www.paypal.com/donate/");
        }
    }
}
