namespace Ixledor.UiElements.web
{
    public partial class BrowserControl
    {
        /// <summary>
        /// Creates the control and, when initialUrl is given, starts loading it.
        /// </summary>
        public BrowserControl(string initialUrl)
        {
            if (initialUrl != null)
                Navigate(initialUrl);
        }
    }
}
