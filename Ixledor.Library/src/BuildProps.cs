/*
 * Holds the program's build and service settings, deserialized from an XML resource embedded in
 * the assembly and kept in one static instance. Props loads that instance on its first read, and
 * every later read returns it. If the resource is missing or can't be parsed, the exception is
 * printed and an instance with default field values is used instead. SaveBuildProps serializes the
 * current instance to a file in the working directory. Version combines the four revision numbers.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;
using System.IO;


namespace Ixledor 
{
    public class BuildProps
    {
        public string baseUrl;
        public string newsSub;
        public string newsFile;
        public string bannerSub;
        public string bannerFile;
        public string updatesSub;
        public string updatesFile;
        public string reportingSub;
        public string reportingConfigUpdate;
        public string webSub;
        public string dataSub;
        public string supportSub;
        public string fileTransferHost;
        public string scanSegments;

        public int thisMajorRev;
        public int thisMinorRev;
        public int thisBugFixRev;
        public int thisSVNRev;
        public bool thisSVNMods;

        public bool beta = false;

        /// <summary>
        /// On the first read this runs LoadBuildProps. Later reads return the cached instance
        /// without reading the resource again.
        /// </summary>
        public static BuildProps Props
        {
            get
            {
                if (BuildPropsSingleton == null)
                    LoadBuildProps();
                return BuildPropsSingleton;
            }
        }

        private static String BUILDPROPS_FILENAME = "BuildProps.xml";

        private static BuildProps BuildPropsSingleton = null;

        private static void LoadBuildProps()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(BuildProps));
                var assembly = Assembly.GetExecutingAssembly();
                // The resource name is the namespace prefix joined to the file name. If no such
                // resource exists, the stream is null, the StreamReader constructor throws, and
                // the catch below supplies defaults.
                var stream = assembly.GetManifestResourceStream("Ixledor." + BUILDPROPS_FILENAME);
                using (var reader = new StreamReader(stream))
                    BuildPropsSingleton = (BuildProps)serializer.Deserialize(reader);
                // Makes sure Props never hands back null, even if Deserialize yields nothing.
                if (BuildPropsSingleton == null)
                    BuildPropsSingleton = new BuildProps();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString()); // just in case no file created yet
                BuildPropsSingleton = new BuildProps();
            }
        }

        /// <summary>
        /// Writes to a relative path on disk, not to the embedded resource, so LoadBuildProps never
        /// reads the saved file back. Reading Props here may trigger the first load.
        /// </summary>
        public static void SaveBuildProps()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(BuildProps));
                TextWriter writer = new StreamWriter(BUILDPROPS_FILENAME);
                serializer.Serialize(writer, Props);
                writer.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        public string FullVersionStr
        {
            get { return String.Format("{0}", Version.ToString()); }
        }

        /// <summary>
        /// A new Version is built on each read. The Version constructor throws if any of the four
        /// fields is negative. With default fields the result is 0.0.0.0.
        /// </summary>
        public Version Version
        {
            get { return new Version(thisMajorRev, thisMinorRev, thisBugFixRev, thisSVNRev); }
        }


    }


}
