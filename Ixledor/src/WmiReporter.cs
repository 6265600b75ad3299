/*
 * Writes WMI query results into text files, each named by a caller-given prefix plus a fixed
 * StringTable suffix, one file per method. Each method runs a ManagementObjectSearcher with a
 * scope and query from StringTable and writes one line per returned object or property.
 * ExportRelatedObjects also follows GetRelated links from one chosen object. The methods share no
 * state and can be called in any order.
 */
using System;
using System.Management;
using System.IO;

internal sealed class WmiReporter
{
    public WmiReporter()
    {
    }
    //output function
    public void ExportSystemSummary(string filePrefix)
    {
        // Writes one line per object, holding five of its property values between StringTable
        // texts; a null value adds nothing, since string concatenation treats null as empty. Only
        // ManagementException is caught, and its message goes to the console; other errors, such
        // as a file that cannot be created, reach the caller.
        try
        {
            ManagementObjectSearcher NICs = new ManagementObjectSearcher(StringTable.GetString(411620441), StringTable.GetString(411620424));

            StreamWriter outputFile = File.CreateText(filePrefix + StringTable.GetString(411620367));
            foreach (ManagementObject NIC in NICs.Get())
            {
                outputFile.WriteLine(StringTable.GetString(411620390) + NIC[StringTable.GetString(411621331)] + StringTable.GetString(411621316) + NIC[StringTable.GetString(411621323)] + StringTable.GetString(411621371) + NIC[StringTable.GetString(411621269)] + StringTable.GetString(411621255) + NIC[StringTable.GetString(411621303)] + StringTable.GetString(411621281) + NIC[StringTable.GetString(411621204)]);

            }
            outputFile.Close();
        }
        catch (ManagementException err)
        {
            System.Console.WriteLine(StringTable.GetString(411621193) + err.Message);
        }
    }
    /// <summary>
    /// Catches nothing, unlike ExportSystemSummary. Each object is written as one property value on
    /// its own line, followed by every ordinary and system property as a name and value line.
    /// </summary>
    public void ExportAllProperties(string filePrefix)
    {
        ManagementObjectSearcher NICs = new ManagementObjectSearcher(StringTable.GetString(411620441), StringTable.GetString(411621127));
        StreamWriter outputFile = File.CreateText(filePrefix + StringTable.GetString(411621153));
        foreach (ManagementObject NIC in NICs.Get())
        {
            // ToString throws NullReferenceException when this property is null for an object.
            outputFile.WriteLine(NIC[StringTable.GetString(411621331)].ToString());
            
            foreach (PropertyData data in NIC.Properties)
                outputFile.WriteLine(StringTable.GetString(411621080) + data.Name + StringTable.GetString(411621056) + data.Value);
            foreach (PropertyData data in NIC.SystemProperties)
                outputFile.WriteLine(StringTable.GetString(411621080) + data.Name + StringTable.GetString(411621056) + data.Value);
        }
        outputFile.Close();
    }

    /// <summary>
    /// Writes the same per-object dump, then follows related objects from one of them; if no object
    /// matches, only the dump is written.
    /// </summary>
    public void ExportRelatedObjects(string filePrefix)
    {
        ManagementObjectSearcher NICs = new ManagementObjectSearcher(StringTable.GetString(411620441), StringTable.GetString(411621067));
        StreamWriter outputFile = File.CreateText(filePrefix + StringTable.GetString(411621008));

        ManagementObject refNIC = null;
        foreach (ManagementObject NIC in NICs.Get())
        {
            outputFile.WriteLine(NIC[StringTable.GetString(411621331)].ToString());
            
            foreach (PropertyData data in NIC.Properties)
                outputFile.WriteLine(StringTable.GetString(411621080) + data.Name + StringTable.GetString(411621056) + data.Value);
            foreach (PropertyData data in NIC.SystemProperties)
                outputFile.WriteLine(StringTable.GetString(411621080) + data.Name + StringTable.GetString(411621056) + data.Value);
            // The object whose property equals a fixed text is kept; when several match, the last
            // one wins because the loop keeps going.
            if (NIC[StringTable.GetString(411621331)].ToString() == StringTable.GetString(411621000))
                refNIC = NIC;
        }
        //writes the objects related to the matching object
        if (refNIC != null)
        {
            outputFile.WriteLine(StringTable.GetString(411621049));
            outputFile.WriteLine(StringTable.GetString(411620949));
            // Only the first related object matching a second fixed text is followed; its own
            // related objects are written one per line, and the search stops there.
            foreach (ManagementObject driverSWE in refNIC.GetRelated())
            {
                if (driverSWE[StringTable.GetString(411621331)].ToString() == StringTable.GetString(411620936))
                {
                    foreach (ManagementObject svc in driverSWE.GetRelated())
                        outputFile.WriteLine(svc[StringTable.GetString(411621331)].ToString());
                    break;
                }
            }
        }
        outputFile.Close();
    }
    /// <summary>
    /// Writes the same dump as ExportAllProperties, with its own query and file suffix.
    /// </summary>
    public void ExportObjectProperties(string filePrefix)
    {
        ManagementObjectSearcher NICs = new ManagementObjectSearcher(StringTable.GetString(411620441), StringTable.GetString(411620989));
        StreamWriter outputFile = File.CreateText(filePrefix + StringTable.GetString(411620868));
        foreach (ManagementObject NIC in NICs.Get())
        {
            outputFile.WriteLine(NIC[StringTable.GetString(411621331)].ToString());
            foreach (PropertyData data in NIC.Properties)
                outputFile.WriteLine(StringTable.GetString(411621080) + data.Name + StringTable.GetString(411621056) + data.Value);
            foreach (PropertyData data in NIC.SystemProperties)
                outputFile.WriteLine(StringTable.GetString(411621080) + data.Name + StringTable.GetString(411621056) + data.Value);
        }
        outputFile.Close();
    }

}
