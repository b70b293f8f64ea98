// Stand-in for CPUIDSDK, the C# face of the hardware-monitoring SDK DLL and its driver, which
// cannot be had here. It is not that SDK: it takes the machine's devices and sensors from a JSON
// table beside the program, named after the DLL that Init is given (cpuidsdk.json for
// cpuidsdk.dll), and reads the table again on each RefreshInformation, so readings move when the
// table changes. With no table, Init fails with the driver error (code 2). It reports no
// evaluation state.
//
// Table: { "version": 1, "devices": [ { "class": 4, "name": "...",
//          "sensors": { "8192": [ { "id": 1, "name": "...", "value": 40, "min": 30, "max": 70 } ] } } ] }
// The keys of "sensors" are sensor classes; a device class or sensor class is the number CPUID.cs
// passes (4 processor, 16 drive, 32 GPU, 1024 mainboard, 2048 memory; 8192 temperature, ...).

using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

public class CPUIDSDK
{
    /// <summary>
    /// A reading at or below -MAX_FLOAT means the sensor has no reading.
    /// </summary>
    public const float MAX_FLOAT = 4294967295f;

    private bool created;
    private string tablePath;
    private Table table;

    /// <summary>
    /// Makes the instance usable again, also after Dispose.
    /// </summary>
    public bool CreateInstance()
    {
        created = true;
        return true;
    }

    /// <summary>
    /// Loads the table dllPath\dllFilename with the extension .json. Fails with errorCode 2 when
    /// there is none or it cannot be read, and returns false with the codes untouched when no
    /// instance was created.
    /// </summary>
    public bool Init(string dllPath, string dllFilename, uint configFlags, ref int errorCode, ref int extErrorCode)
    {
        if (!created)
        {
            return false;
        }
        string path = Path.Combine(dllPath, Path.ChangeExtension(dllFilename, ".json"));
        Table read = ReadTable(path);
        if (read == null)
        {
            errorCode = 2;
            extErrorCode = 0;
            return false;
        }
        errorCode = 0;
        extErrorCode = 0;
        tablePath = path;
        table = read;
        return true;
    }

    public void Close()
    {
        tablePath = null;
        table = null;
    }

    public void Dispose()
    {
        Close();
        created = false;
    }

    /// <summary>
    /// Reads the table again; a table that is missing or half written keeps the last snapshot.
    /// </summary>
    public void RefreshInformation()
    {
        string path = tablePath;
        if (path != null)
        {
            Table read = ReadTable(path);
            if (read != null)
            {
                table = read;
            }
        }
    }

    public void GetDllVersion(ref int version)
    {
        Table t = table;
        if (t != null)
        {
            version = t.Version;
        }
    }

    /// <summary>
    /// -1 before Init.
    /// </summary>
    public int GetNumberOfDevices()
    {
        Table t = table;
        return t == null ? -1 : t.Devices.Count;
    }

    /// <summary>
    /// -1 for a device that does not exist.
    /// </summary>
    public int GetDeviceClass(int deviceIndex)
    {
        Device d = GetDevice(deviceIndex);
        return d == null ? -1 : d.Class;
    }

    public string GetDeviceName(int deviceIndex)
    {
        Device d = GetDevice(deviceIndex);
        return d == null ? null : d.Name;
    }

    /// <summary>
    /// -1 for a device that does not exist, 0 for a class the device has no sensors of.
    /// </summary>
    public int GetNumberOfSensors(int deviceIndex, int sensorClass)
    {
        Device d = GetDevice(deviceIndex);
        if (d == null)
        {
            return -1;
        }
        return GetSensors(d, sensorClass).Count;
    }

    /// <summary>
    /// Fills the ref values from the sensorIndex-th sensor of the class and returns true; returns
    /// false and leaves them as they are when there is no such sensor. rawValue is the value cut
    /// to an int.
    /// </summary>
    public bool GetSensorInfos(int deviceIndex, int sensorIndex, int sensorClass, ref int sensorId, ref string name, ref int rawValue, ref float value, ref float min, ref float max)
    {
        Device d = GetDevice(deviceIndex);
        if (d == null)
        {
            return false;
        }
        List<Sensor> sensors = GetSensors(d, sensorClass);
        if (sensorIndex < 0 || sensorIndex >= sensors.Count)
        {
            return false;
        }
        Sensor s = sensors[sensorIndex];
        sensorId = s.Id;
        name = s.Name;
        rawValue = (int)s.Value;
        value = s.Value;
        min = s.Min;
        max = s.Max;
        return true;
    }

    private Device GetDevice(int deviceIndex)
    {
        Table t = table;
        if (t == null || deviceIndex < 0 || deviceIndex >= t.Devices.Count)
        {
            return null;
        }
        return t.Devices[deviceIndex];
    }

    private static List<Sensor> GetSensors(Device d, int sensorClass)
    {
        List<Sensor> sensors;
        if (d.Sensors != null && d.Sensors.TryGetValue(sensorClass, out sensors) && sensors != null)
        {
            return sensors;
        }
        return new List<Sensor>();
    }

    private static Table ReadTable(string path)
    {
        try
        {
            Table t = JsonConvert.DeserializeObject<Table>(File.ReadAllText(path));
            if (t != null && t.Devices == null)
            {
                t.Devices = new List<Device>();
            }
            return t;
        }
        catch (IOException)
        {
            return null;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    private class Table
    {
        [JsonProperty("version")] public int Version { get; set; }
        [JsonProperty("devices")] public List<Device> Devices { get; set; }
    }

    private class Device
    {
        [JsonProperty("class")] public int Class { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("sensors")] public Dictionary<int, List<Sensor>> Sensors { get; set; }
    }

    private class Sensor
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("value")] public float Value { get; set; }
        [JsonProperty("min")] public float Min { get; set; }
        [JsonProperty("max")] public float Max { get; set; }
    }
}
