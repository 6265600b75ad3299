namespace Ixledor.UiElements.Properties
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("Ixledor.UiElements.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap BackButton { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("BackButton"); } }
        internal static global::System.Drawing.Bitmap BackButtonHover { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("BackButtonHover"); } }
        internal static global::System.Drawing.Bitmap BackButtonPressed { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("BackButtonPressed"); } }
    }
}
