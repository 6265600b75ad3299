using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace Ixledor.Tests
{
    public class SlidesTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public SlidesTests()
        {
            TestSandbox.Enter();
            UiOptionsStore.SaveOptions();
        }

        private static AppLauncher Slides()
        {
            return (AppLauncher)typeof(AppLauncher).GetField("instance", Private).GetValue(null);
        }

        private static T Field<T>(AppLauncher slides, string name)
        {
            return (T)typeof(AppLauncher).GetField(name, Private).GetValue(slides);
        }

        private static void Call(AppLauncher slides, string name)
        {
            MethodInfo method = typeof(AppLauncher).GetMethod(name, Private);
            method.Invoke(slides, method.GetParameters().Length == 0 ? null : new object[] { null, EventArgs.Empty });
        }

        private static void SetEdition(int edition)
        {
            typeof(LicenseManager).GetField("edition", Private).SetValue(LicenseManager.GetInstance(), edition);
        }

        /// <summary>
        /// Usage slides come only when asked and pro slides only while unlicensed (feature 11 off);
        /// Next and Back stay within the slides, and the last slide offers store, skip and licence.
        /// </summary>
        [Fact]
        public void SlidesFollowTheLicenceAndStayInRange()
        {
            Bitmap[] usage = AppInfo.GetTheme().IntroSlides_Usage;
            Bitmap[] pro = AppInfo.GetTheme().IntroSlides_Pro;
            AppLauncher.ShowSlides("test", true);
            AppLauncher slides = Slides();
            try
            {
                Assert.Equal(usage.Concat(pro), Field<List<Bitmap>>(slides, "slides"));
                PictureBox picture = Field<PictureBox>(slides, "slidePicture");
                Assert.Same(usage[0], picture.Image);
                Call(slides, "ShowPreviousSlide");
                Assert.Same(usage[0], picture.Image);
                Call(slides, "OnNextClicked");
                Call(slides, "OnNextClicked");
                Call(slides, "ShowNextSlide");
                Assert.Same(pro[0], picture.Image);
                Assert.False(Field<Button>(slides, "nextButton").Visible);
                Assert.True(Field<Button>(slides, "storeButton").Visible);
                Assert.True(Field<Button>(slides, "skipButton").Visible);
                Assert.True(Field<Button>(slides, "enterLicenseButton").Visible);

                AppLauncher.ShowSlides("test", false);
                Assert.Same(slides, Slides());
                Assert.Equal(pro, Field<List<Bitmap>>(slides, "slides"));
            }
            finally
            {
                slides.Close();
            }

            SetEdition(2);
            try
            {
                usage = AppInfo.GetTheme().IntroSlides_Usage;
                AppLauncher.ShowSlides("test", true);
                Assert.Equal(usage, Field<List<Bitmap>>(Slides(), "slides"));
                AppLauncher.ShowSlides("test", false);
                Assert.Null(Slides());
            }
            finally
            {
                SetEdition(1);
                if (Slides() != null)
                {
                    Slides().Close();
                }
            }
        }

        /// <summary>
        /// The store stand-in answers unpaid, so the slides come back; only a paid answer closes
        /// them.
        /// </summary>
        [Fact]
        public void StoreAnswersUnpaidAndTheSlidesStay()
        {
            string store = AppInfo.GetTheme().NameLong + " Store";
            AppLauncher.ShowSlides("test", false);
            AppLauncher slides = Slides();
            try
            {
                Task<string> answer = Dialogs.CloseNext(f => f.Text == store);
                Call(slides, "OnStoreClicked");
                answer.Wait();
                Assert.Same(slides, Slides());
                Assert.True(slides.Visible);

                StoreBilling.PaidForTests = true;
                answer = Dialogs.CloseNext(f => f.Text == store);
                Call(slides, "OnStoreClicked");
                answer.Wait();
                Assert.Null(Slides());
            }
            finally
            {
                StoreBilling.PaidForTests = false;
                if (Slides() != null)
                {
                    Slides().Close();
                }
            }
        }
    
        /// <summary>
        /// Feedback refuses an empty message with the error dialog and posts a typed one, with the
        /// name and e-mail, to the reporting path.
        /// </summary>
        [Fact]
        public void FeedbackRefusesAnEmptyMessageAndSendsATypedOne()
        {
            using (LoopbackServer server = new LoopbackServer())
            using (FeedbackDialog dialog = new FeedbackDialog())
            {
                dialog.Show();
                MethodInfo send = typeof(ReportBugs).GetMethod("OnSendClicked", Private);
                Task<string> error = Dialogs.CloseNext(f => f != dialog && f.Text == dialog.Text);
                send.Invoke(dialog, new object[] { null, EventArgs.Empty });
                error.Wait();
                Assert.Equal(DialogResult.None, dialog.DialogResult);
                Assert.DoesNotContain(server.Posts.ToArray(), p => p.Contains("type=feedback"));

                ((TextBox)typeof(ReportBugs).GetField("nameBox", Private).GetValue(dialog)).Text = "Ana";
                ((TextBox)typeof(ReportBugs).GetField("emailBox", Private).GetValue(dialog)).Text = "ana@example.org";
                ((TextBox)typeof(ReportBugs).GetField("descriptionBox", Private).GetValue(dialog)).Text = "Works well";
                send.Invoke(dialog, new object[] { null, EventArgs.Empty });
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                Assert.Contains("/report maj=1&min=0&bug=0&rev=0&type=feedback&value=Works%20well&name=Ana&email=ana%40example.org", server.Posts.ToArray());
            }
        }
    }
}
