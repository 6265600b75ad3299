using System;
using log4net;
using System.IO;
using System.Xml.Serialization;
using Ixledor.ui.Options;

/// <summary>
/// Loads and saves the per-user UI options
/// </summary>
sealed class UiOptionsStore
{
    public UiOptionsStore()
    {
    }

    //logger
    private static readonly ILog log = LogManager.GetLogger(typeof(UiOptionsStore));

    //locker
    private static Object locker = new Object();

    //object data 
    private static IxledorUIOptions options = null;

    //accessors
    /// <summary>
    /// Accesses the UI Options.
    /// </summary>
    /// <returns>The ixledor UI options to configure the menus and runtime environment.</returns>
    public static IxledorUIOptions GetOptions()
    {
        // The first call caches whatever is read, or defaults when nothing readable exists. Later
        // calls never touch the file. Callers change this shared object in place and then call
        // SaveOptions.
        if (options == null)
        {
            options = readUIOptions();
            if (options == null)
            {
                options = new IxledorUIOptions();
            }
        }
        return options;
    }

    public static bool HasSavedOptions()
    {
        // This reads the files again, ignoring the cache, so it reports only what is on disk.
        return readUIOptions() != null;
    }

    public static void SaveOptions()
    {
        SaveOptionsToFile(GetOptions());
    }

    /// <summary>
    /// Reads the UI options xml file and deserializes it as a IxledorUIOptions instance
    /// </summary>
    /// <returns>The deserialized IxledorUIOptions object, or null if the file is missing or invalid</returns>
    private static IxledorUIOptions readUIOptions()
    {
        lock (locker)
        {
            try
            {
                // The per-user file comes first. Its name includes the Windows user name, so each
                // account keeps separate options.
                IxledorUIOptions userOptions = readUIOptions(Ixledor.Library.Directories.Settings + StringTable.GetString(411629626) + Environment.UserName + StringTable.GetString(411607776));
                if (userOptions != null)
                {
                    return userOptions;
                }
            }
            catch (Exception)
            {
            }

            // try legacy location
            try
            {
                // The legacy path is read only when the per-user file gives nothing. Saves always
                // write the per-user file, so the first save after a legacy read moves the options
                // there.
                IxledorUIOptions legacyOptions = readUIOptions(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + StringTable.GetString(411607702));
                if (legacyOptions != null)
                {
                    return legacyOptions;
                }
            }
            catch (Exception)
            {
            }
        }
        return null;
    }

    private static IxledorUIOptions readUIOptions(string path)
    {
        lock (locker)
        {
            if (File.Exists(path))
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(IxledorUIOptions));

                    using (TextReader reader = new StreamReader(path))
                    {
                        log.Debug(StringTable.GetString(411628450));
                        IxledorUIOptions loaded = (IxledorUIOptions)serializer.Deserialize(reader);

                        // Null from the deserializer is treated like a missing file, so the caller
                        // falls back to the next location or to defaults.
                        if (loaded == null)
                        {
                            log.Debug(StringTable.GetString(411607729));
                            return null;
                        }
                        return loaded;
                    }
                }
                catch (Exception e)
                {
                    log.Error(StringTable.GetString(411607632), e);
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Serializes the IxledorUIOptions instance and writes it to file
    /// </summary>
    public static void SaveOptionsToFile(IxledorUIOptions uiOptions)
    {
        lock (locker)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(IxledorUIOptions));

                // The settings directory may not exist on first save, and the writer would fail
                // without it.
                if (!Directory.Exists(Ixledor.Library.Directories.Settings))
                    Directory.CreateDirectory(Ixledor.Library.Directories.Settings);

                // The whole file is rewritten on each save. Errors are only logged, and the
                // options in memory stay as they are.
                TextWriter writer = new StreamWriter(Ixledor.Library.Directories.Settings + StringTable.GetString(411629626) + Environment.UserName + StringTable.GetString(411607776));
                serializer.Serialize(writer, uiOptions);
                writer.Close();
            }
            catch (Exception e)
            {
                log.Error(StringTable.GetString(411607629), e);
            }
        }
    }
}
