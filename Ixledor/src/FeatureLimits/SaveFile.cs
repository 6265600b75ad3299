/*
 * Persists the feature-limit registry held by FeatureLimitManager as XML in the settings
 * directory, and loads it back. OpenSettings tries FeatureLimits.xml first and falls back to
 * FeatureLimits.bak only when the first file is missing or its load throws; if neither loads, a
 * debug message is logged and nothing more is done. Each stored entry is a Descriptor holding a
 * type key, a registry id and an integer array. openFile turns each Descriptor into an IStateItem
 * through CreateLimit and Restore, and Save reverses this with GetTypeKey and GetSettings. Both
 * directions hold a lock on the registry object while they read or fill it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using log4net;
using Ixledor.Library;

namespace FeatureLimits {
    public class SaveFile {
        protected static readonly ILog log = LogManager.GetLogger(typeof (SaveFile));

        public static void OpenSettings() {

            log.Info("Settings_Open");

            bool loaded = false;

            if (File.Exists(Directories.Settings + "/FeatureLimits.xml")) {
                try {
                    // internalOpen swallows InvalidOperationException, which XmlSerializer raises
                    // for content it cannot read, so such a file still sets loaded to true and the
                    // .bak is not tried. Only other exceptions, such as I/O errors, reach the
                    // catch below.
                    internalOpen(Directories.Settings + "/FeatureLimits.xml");
                    loaded = true;
                }
                catch (Exception e) {
                    log.Debug("FeatureLimits.xml was moved aside. New Features will be disabled.", e);
                }
            }
            else {
                log.Debug("FeatureLimits.xml does not exist.");
            }

            if ( ! loaded) {
                if (File.Exists(Directories.Settings + "/FeatureLimits.bak")) {
                    try {
                        internalOpen(Directories.Settings + "/FeatureLimits.bak");
                        loaded = true;
                    }
                    catch (Exception e) {
                        log.Error("Error opening FeatureLimits.bak. New features will not be loaded.", e);
                    }
                }
                else {
                    log.Debug("FeatureLimits.bak does not exist.");
                }
            }
            if (!loaded)
            {
                log.Debug("FeatureLimits Using Defaults. Nothing Loaded.");
            }
        }

        private static void internalOpen(string file) {
            try {
                openFile(file);
            }
            catch (InvalidOperationException ex) {
                log.Debug("We got a Corwin Exception! ", ex);
            }
        }

        private static void openFile(string file) {
            XmlSerializer s = new XmlSerializer(typeof (FeatureSaveFileXml));
            TextReader r = new StreamReader(file);
            log.Debug("Deserializing..");
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // With DTDs prohibited and no resolver, a file containing a DOCTYPE fails to parse and
            // no external resources are fetched.
            readerSettings.DtdProcessing = DtdProcessing.Prohibit;
            readerSettings.XmlResolver = null;
            FeatureSaveFileXml deserialized = (FeatureSaveFileXml)s.Deserialize(XmlReader.Create(r, readerSettings));

            FeatureLimitManager featPub = FeatureLimitManager.GetInstance();
            // This is the same lock Save takes, so a save cannot enumerate the registry while
            // entries are being added here.
            lock (featPub.registry) {
                foreach (Descriptor desc in deserialized.descriptors) {
                    // CreateLimit returns null for a type key it does not recognise, and that
                    // descriptor is skipped.
                    IStateItem feature = FeatureLimitManager.CreateLimit(desc.type);
                    if (feature == null) {
                        log.Error("Feature type is unknown. The saved settings will not be used for this feature: " + desc.type);
                        continue;
                    }
                    try {
                        // The id is checked only after the type is resolved, so an entry that has
                        // both an unknown type and an empty id logs only the type error.
                        if (string.IsNullOrEmpty(desc.id)) {
                            log.Error("Encountered empty string as an ID for a saved feature! " +
                                      "Ignoring this serialized feature and using in memory value.");
                            continue;
                        }
                        // Any exception from Restore or Add skips just this descriptor, and
                        // entries added earlier stay in the registry.
                        feature.Restore(desc.args);
                        featPub.registry.Add(desc.id, feature);
                    }
                    catch (Exception e) {
                        log.Error("Error setting values for feature! Skipping.", e);
                        continue;
                    }
                }
            }

            r.Close();
        }

        /// <summary>
        /// Writes the current registry to FeatureLimits.xml, then replaces FeatureLimits.bak with a
        /// copy of it, so the backup matches the last completed write. Failures are logged rather
        /// than thrown.
        /// </summary>
        public static void Save() {
            try {
                XmlSerializer serializer = new XmlSerializer(typeof (FeatureSaveFileXml));
                // On the first save the settings directory may not exist yet, and StreamWriter
                // would fail without it.
                if (!Directory.Exists(Directories.Settings)) {
                    Directory.CreateDirectory(Directories.Settings);
                }
                TextWriter writer = new StreamWriter(Directories.Settings + "/FeatureLimits.xml");
                FeatureSaveFileXml file = new FeatureSaveFileXml();

                FeatureLimitManager featPub = FeatureLimitManager.GetInstance();
                lock (featPub.registry) {
                    foreach (KeyValuePair<string, IStateItem> pair in featPub.registry) {
                        Descriptor d = new Descriptor();
                        d.id = pair.Key;
                        d.type = pair.Value.GetTypeKey();
                        d.args = pair.Value.GetSettings();
                        file.descriptors.Add(d);
                    }
                }

                // Serialization happens after the lock is released, and works only from the
                // descriptors already collected.
                serializer.Serialize(writer, file);
                writer.Close();

                // File.Copy without the overwrite flag throws if the destination exists, so the
                // old backup is deleted first.
                if (File.Exists(Directories.Settings + "/FeatureLimits.bak"))
                {
                    File.Delete(Directories.Settings + "/FeatureLimits.bak");
                }
                File.Copy(Directories.Settings + "/FeatureLimits.xml", Directories.Settings + "/FeatureLimits.bak");
            }
            catch (Exception e) {
                log.Error("FeatureSaveFile Save Exception", e);
            }
        }

        /// <summary>
        /// Root object for XmlSerializer; the constructor creates the list so Save can add to it
        /// directly.
        /// </summary>
        public class FeatureSaveFileXml {
            public FeatureSaveFileXml() {
                descriptors = new List<Descriptor>();
            }

            public List<Descriptor> descriptors;
        }

        /// <summary>
        /// XmlSerializer writes these public fields as elements; args holds the values that are
        /// handed back to Restore.
        /// </summary>
        public struct Descriptor {
            public string type;
            public string id;
            public int[] args;
        }
    }
}
