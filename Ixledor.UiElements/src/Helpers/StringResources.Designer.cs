namespace Ixledor.UiElements.Helpers
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class StringResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("Ixledor.UiElements.Helpers.StringResources", typeof(StringResources).Assembly);
                return resourceMan;
            }
        }

        internal static string BackToTabs { get { return ResourceManager.GetString("BackToTabs"); } }
    }
}
