/*
 * Wraps a shared native sensor SDK. Init starts a thread that loads the SDK, retrying on failure,
 * then enumerates devices and binds sensor descriptors to devices by device class. On success that
 * thread calls Start, which runs a polling loop on another thread. Each pass refreshes the SDK,
 * writes fresh readings into the public SENSOR and SENSOR2 objects and republishes the fan lists.
 * The hook delegate gets 1 when polling starts and -1 when initialisation fails, and hookup gets 1
 * after each completed pass. CloseWork ends the loop after its current pass and Close releases the
 * SDK; the error handler calls both before retrying Init once.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;


/// <summary>
/// Callers read the public sensor fields while the polling thread writes them; each reading is a
/// plain field update.
/// </summary>
public class CPUID
{
    /// <summary>
    /// Milliseconds the polling loop waits after each SDK refresh before reading, so one pass takes
    /// at least 250 ms plus read time.
    /// </summary>
    private int InforDelay = 250;

    /// <summary>
    /// Keeps the polling do-while running. Start sets it before launching the thread, and CloseWork
    /// clears it. Because the check sits at the loop's end, the loop exits only after finishing its
    /// current pass.
    /// </summary>
    private bool bRunThread = false;
    /// <summary>
    /// Status and extended status written by the SDK Init call through ref. An error_code of 0 is
    /// the only value treated as success, and the pair selects the message built in
    /// CPUID_CSharp_ErrorCode.
    /// </summary>
    public int error_code;
    public int extended_error_code;
    /// <summary>
    /// Filled by GetDllVersion once initialisation succeeds.
    /// </summary>
    public int dll_version;
    private string error_message = "";
    /// <summary>
    /// Latest values of sensors named exactly "Global" and "GPU", captured while CPUID_C walks all
    /// devices. CPUIDReadValueKeepList later uses them when filling GPU temperature and utilisation
    /// readings.
    /// </summary>
    public float getGlobalVal = 0;
    public float getGpuVal = 0;
    public string getGlobalStr = "";
    public string getGpuStr = "";
    /// <summary>
    /// Devices sorted by class and then index, replaced as a whole by RefreshInformation_V.
    /// </summary>
    private List<DEVICE> ListDevice = new List<DEVICE>();
    /// <summary>
    /// Single descriptors for the mainboard and processor, whose device index and class are set by
    /// the class handlers. If several devices share such a class, the last one in sort order
    /// overwrites the earlier ones.
    /// </summary>
    public SENSOR sENSORmbTEM = new SENSOR();
    public SENSOR sENSORmbUTI = new SENSOR();
    public SENSOR sENSORcpuTEM = new SENSOR();
    public SENSOR sENSORcpuUTI = new SENSOR();
    public SENSOR sENSORcpuCLO = new SENSOR();
    public SENSOR sENSORcpuPOW = new SENSOR();
    public SENSOR sENSORcpuVOL = new SENSOR();
    public SENSOR2 sENSORcpuCLO2 = new SENSOR2();
    public SENSOR2 sENSORcpuVOL2 = new SENSOR2();
    /// <summary>
    /// GPU lists get one entry per device of class 32, appended by devices_msi_af_Command_gpu, and
    /// are refreshed in place on each pass.
    /// </summary>
    public List<SENSOR> ListSensorGpuTEM = new List<SENSOR>();
    public List<SENSOR> ListSensorGpuUTI = new List<SENSOR>();
    public List<SENSOR> ListSensorGpuCLO = new List<SENSOR>();
    public List<SENSOR> ListSensorGpuVOL = new List<SENSOR>();
    public List<SENSOR2> ListSensorGpuCLO2 = new List<SENSOR2>();
    /// <summary>
    /// Drive lists get one entry per device of class 16, in both a fixed-index form and an
    /// all-sensors form.
    /// </summary>
    public List<SENSOR> ListSensorDriveTEM = new List<SENSOR>();
    public List<SENSOR> ListSensorDriveUTI = new List<SENSOR>();
    public List<SENSOR2> ListSensorDriveTEM2 = new List<SENSOR2>();
    public List<SENSOR2> ListSensorDriveUTI2 = new List<SENSOR2>();
    public List<SENSOR> ListSensorMemoryTEM = new List<SENSOR>();
    /// <summary>
    /// Published snapshots of fan RPM and fan duty readings. Each pass builds new lists and swaps
    /// them in here, so these references are replaced rather than modified.
    /// </summary>
    public List<SENSOR> ListSensorFan = new List<SENSOR>();
    public List<SENSOR> ListSensorFanPWM = new List<SENSOR>();
    /// <summary>
    /// Each pass assigns GListSensorFanMax to ListSensorFanMax, so both fields refer to the same
    /// list.
    /// </summary>
    public List<SENSOR> ListSensorFanMax = new List<SENSOR>();
    public List<SENSOR> GListSensorFanMax = new List<SENSOR>();
    /// <summary>
    /// Unit string stamped on every temperature descriptor.
    /// </summary>
    private string Temperature = "°C";
    private string Temperature_C = "°C";
    private string Temperature_F = "°F";
    /// <summary>
    /// Per-device snapshot of every sensor class. It is created just before device enumeration and
    /// rebuilt by CPUID_C on each pass.
    /// </summary>
    private List<cpuidDevice> cpuidDevices;
    private int TemperatureV;
    public delegate void Hook(int i);

    /// <summary>
    /// hook receives 1 when polling starts and -1 when initialisation fails. HookNo is set
    /// alongside each call, so it stays at the 0 written by Thread_CPUIDxInit when no hook is
    /// attached.
    /// </summary>
    public Hook hook;
    public int HookNo;
    /// <summary>
    /// hookup receives 1 after every completed polling pass.
    /// </summary>
    public delegate void HookUp(int i);
    public HookUp hookup;

    /// <summary>
    /// Flips from 0 to 1 on the first completed pass, so the success message is written once.
    /// </summary>
    private int nCPUIDStartSuccess = 0;

    /// <summary>
    /// Returns at once. Loading and enumeration run on a new thread, which starts polling itself if
    /// loading succeeds.
    /// </summary>
    public void Init()
    {
        Thread t = new Thread(Thread_CPUIDxInit);
        t.Name = "Thread_CPUIDxInit";
        t.Start();
    }
    /// <summary>
    /// Sets the run flag before starting the thread so the loop does not stop after one pass.
    /// hook(1) fires right away, before the first pass has produced any readings.
    /// </summary>
    public void Start()
    {
        bRunThread = true;
        Thread t1 = new Thread(Thread_CPUIDxStart);
        t1.Name = "Thread_CPUIDxStart";
        t1.Start();
        if (hook != null)
        {
            hook(1);
            HookNo = 1;
        }
    }

    /// <summary>
    /// Closes and disposes the static SDK shared by every CPUID instance. Stop polling first with
    /// CloseWork, since the loop keeps calling into the SDK.
    /// </summary>
    public void Close()
    {
        if (pSDK != null)
        {
            pSDK.Close();
            pSDK.Dispose();
        }
    }


    /// <summary>
    /// Turns error_code into a log message, then tears down and retries. Only the exact values 1,
    /// 2, 4 and 8 get named messages. Any other value, such as 6, falls to the default branch and
    /// is logged as "Error code 0x6".
    /// </summary>
    public void CPUID_CSharp_ErrorCode()
    {
        switch ((uint)error_code)
        {
            case 1:
                // For code 1 the extended code refines the message; extended values other than 1
                // and 2 are reported with their number.
                switch ((uint)extended_error_code)
                {
                    case 1:
                        error_message = "You are running a trial version of the DLL SDK. In order to make it work, please run CPU-Z at the same time.";
                        break;
                    case 2:
                        error_message = "Evaluation version has expired.";
                        break;
                    default:
                        error_message = "Eval version error " + extended_error_code.ToString();
                        break;
                }
                break;
            case 2:
                error_message = "Driver error " + extended_error_code.ToString();
                break;
            case 4:
                error_message = "Virtual machine detected.";
                break;
            case 8:
                error_message = "SDK mutex locked.";
                break;
            default:
                error_message = "Error code 0x" + error_code.ToString("X");
                break;
        }
        GallaRo.Log.Error("ZEUS CAST: Initialize CPUID SDK Fails :" + error_message);
        // Teardown order: stop the loop, wait a second, close the SDK, then wait again before any
        // retry.
        CloseWork();
        Thread.Sleep(1000);
        Close();
        Thread.Sleep(1000);
        // initRetriesLeft starts at 1, so after the first failed start one more Init is attempted;
        // once it reaches 0 a further failure only logs and closes.
        if (initRetriesLeft > 0)
        {
            GallaRo.Log.Info("ZEUS CAST: CPUID Init2");
            Init();
            initRetriesLeft--;
        }
    }
    int initRetriesLeft = 1;
    /// <summary>
    /// Loads the SDK and, if that succeeds, enumerates devices and starts polling.
    /// </summary>
    private async void Thread_CPUIDxInit()
    {
        await Task.Delay(10);
        HookNo = 0;
        Console.WriteLine("ZEUS CAST: CPUID Init()!!");
        // A failed CreateInstance is only logged; Init is still attempted.
        if (!pSDK.CreateInstance())
        {
            GallaRo.Log.Error("ZEUS CAST: CPUIDxInit CreateInstance Fails");

        }
        // The SDK library is looked up by name under the application base directory.
        string Urlpath = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase;

        // When the first Init fails, up to two more tries follow. The 2000 ms sleep comes only
        // between tries, not after the last, so the worst case is three calls and one two-second
        // wait.
        if (!pSDK.Init(Urlpath, "cpuidsdk.dll", 0x7FFFFFFFu, ref error_code, ref extended_error_code))
        {
            int maxRetryAttempts = 2;
            int retryDelay = 2000;
            for (int retryCount = 1; retryCount <= maxRetryAttempts; retryCount++)
            {
                Console.WriteLine($"ZEUS CAST: Attempting to initialize CPUID SDK, attempt {retryCount}....");
                if (pSDK.Init(Urlpath, "cpuidsdk.dll", 0x7FFFFFFFu, ref error_code, ref extended_error_code))
                {
                    Console.WriteLine("ZEUS CAST: CPUID SDK Initialization successful！");
                    break;
                }
                else
                {
                    Console.WriteLine($"ZEUS CAST: CPUID SDK Initialization failed, error code：{error_code}，Extended error code：{extended_error_code}");
                    if (retryCount < maxRetryAttempts)
                    {
                        Console.WriteLine($"ZEUS CAST: Waiting {retryDelay / 1000} seconds before retrying....");
                        Thread.Sleep(retryDelay);
                    }
                    else
                    {
                        Console.WriteLine("ZEUS CAST: All retry attempts failed. Please check the CPUID SDK settings.！");
                    }
                }
            }
        }
        // Success is judged from error_code as last written by Init, not from Init's return value.
        bool bInitialised = (error_code == 0);
        if (!bInitialised)
        {
            GallaRo.Log.Error("ZEUS CAST: Initialize CPUID SDK Fails");
            // This can call Init again, starting a fresh init thread while this one finishes.
            CPUID_CSharp_ErrorCode();
            Console.WriteLine("ZEUS CAST: CPUID_CSharp_ErrorCode {0}", error_message);

            if (hook != null)
            {
                hook(-1); HookNo = -1;
            }
        }
        if (bInitialised)
        {

            // Must exist before RefreshInformation_V runs, because that method appends one
            // cpuidDevice per SDK device.
            cpuidDevices = new List<cpuidDevice>();

            pSDK.GetDllVersion(ref dll_version);
            // The SDK is refreshed before enumeration so device and sensor counts are current.
            // RefreshInformation_V has to bind the descriptors before Start begins reading them.
            pSDK.RefreshInformation();
            RefreshInformation_V();
            Start();

        }
    }





    public void CloseWork()
    {
        bRunThread = false;
    }

    /// <summary>
    /// Rebuilds the snapshot for one device: the list is cleared, then one cpuidSensors entry is
    /// added for each of 17 sensor classes in a fixed order. sToTal is the SDK's count for the
    /// class, while sv holds only sensors that read successfully with a valid value, so sv can be
    /// shorter than sToTal.
    /// </summary>
    public void CPUID_C(cpuidDevice cpuidDevice)
    {
        int di = cpuidDevice.dIndex;
        void CPUID_Cc(string sClassString, int SEN)
        {
            int sensor_id = 0;
            int iValue = 0;
            float fValue = 0; float fMinValue = 0; float fMaxValue = 0;
            string sensorname = "";
            int nSensor = pSDK.GetNumberOfSensors(di, SEN);
            cpuidSensors css = new cpuidSensors()
            {
                sToTal = nSensor,
                sClassString = sClassString,
                sClass = SEN,
            };
            cpuidDevice.ss.Add(css);
            for (int j = 0; j < nSensor; j++)
            {

                // Readings at or below -CPUIDSDK.MAX_FLOAT count as no value and are skipped;
                // every reader here applies the same filter.
                if (pSDK.GetSensorInfos(di, j, SEN, ref sensor_id, ref sensorname, ref iValue, ref fValue, ref fMinValue, ref fMaxValue) && fValue > (-CPUIDSDK.MAX_FLOAT))
                {
                    // Side effect: any device's sensor named exactly "Global" or "GPU" overwrites
                    // the shared fields. With several such sensors, the last one read in the pass
                    // wins.
                    if (sensorname == "Global")
                    {
                        getGlobalStr = sensorname;
                        getGlobalVal = fValue;
                    }
                    else if (sensorname == "GPU")
                    {
                        getGpuStr = sensorname;
                        getGpuVal = fValue;
                    }
                    cpuidSensorValue csv = new cpuidSensorValue()
                    {
                        sIndex = j,
                        sensor_id = sensor_id,
                        sensorName = sensorname,
                        iValue = iValue,
                        fValue = fValue,
                        fMinValue = fMinValue,
                        fMaxValue = fMaxValue
                    };
                    css.sv.Add(csv);

                }

            }
        }

        // Cleared first so that each pass replaces the entries instead of adding 17 more.
        cpuidDevice.ss.Clear();
        CPUID_Cc("VOLTAGE", 4096);
        CPUID_Cc("TEMPERATURE", 8192);
        CPUID_Cc("FAN", 12288);
        CPUID_Cc("CURRENT", 16384);
        CPUID_Cc("POWER", 20480);
        CPUID_Cc("FAN_PWM", 24576);
        CPUID_Cc("PUMP_PWM", 28672);
        CPUID_Cc("WATER_LEVEL", 32768);
        CPUID_Cc("POSITION", 36864);
        CPUID_Cc("CAPACITY", 40960);
        CPUID_Cc("CASEOPEN", 45056);
        CPUID_Cc("LEVEL", 49152);
        CPUID_Cc("COUNTER", 53248);
        CPUID_Cc("UTILIZATION", 57344);
        CPUID_Cc("CLOCK_SPEED", 61440);
        CPUID_Cc("BANDWIDTH", 65536);
        CPUID_Cc("PERF_LIMITER", 69632);
    }

    /// <summary>
    /// Polling loop. Each pass refreshes the SDK and waits InforDelay. It then reads the fixed
    /// processor and mainboard descriptors, rebuilds all device snapshots, reads the GPU, drive and
    /// memory lists, and finally publishes the fan lists.
    /// </summary>
    private async void Thread_CPUIDxStart()
    {
        // Scratch targets for the ref arguments of GetSensorInfos, shared by all the local reader
        // functions below.
        int sensor_id = 0;
        int iValue = 0;
        float fValue = 0;
        float fMinValue = 0;
        float fMaxValue = 0;
        string sensorname = "";
        // CPUIDReadDevice gathers fan readings into these during a pass; they are published at the
        // end of the pass.
        var GetListSensorFan = new List<SENSOR>();
        var GetListSensorFanPWM = new List<SENSOR>();
        // Slots used by the fixed-index and name-matching readers; each call overwrites them.
        int devIn_0 = 0, senCl_0 = 0, senIn_0 = 0;
        bool result_0 = false;
        int devIn_2 = 0, senCl_2 = 0, senIn_2 = 0, NuSen_2 = 0;
        bool result_2 = false;
        int devIn_3 = 0, senCl_3 = 0, NuSen_3 = 0;
        bool result_3 = false;

        do
        {
            pSDK.RefreshInformation();
            await Task.Delay(InforDelay);
            CPUIDReadValue(sENSORmbTEM);

            CPUIDReadValue(sENSORmbUTI);

            // Mode 0 gathers the mainboard's fan speeds and mode 1 its fan duty readings, using
            // the device index and name from the mainboard temperature descriptor.
            CPUIDReadDevice(sENSORmbTEM, 0);
            CPUIDReadDevice(sENSORmbTEM, 1);

            // Processor temperature and power prefer a sensor named "package", and utilisation one
            // named "processor". If none matches, the descriptor's fixed index is read instead.
            CPUIDReadValueKeep(sENSORcpuTEM, "CPU", "package");

            CPUIDReadValueKeep(sENSORcpuUTI, "CPU", "processor");
            CPUIDReadValue(sENSORcpuCLO);
            CPUIDReadValueKeep(sENSORcpuPOW, "CPU", "package");
            CPUIDReadValue(sENSORcpuVOL);
            CPUIDReadValue2(sENSORcpuCLO2);
            CPUIDReadValue2(sENSORcpuVOL2);

            // Runs before the GPU reads so that getGlobalVal and getGpuStr hold values from this
            // pass.
            foreach (cpuidDevice di in cpuidDevices)
            {
                CPUID_C(di);
            }
            foreach (SENSOR o in ListSensorGpuTEM)
            {
                // A GPU sensor is matched by any of these names, compared case-insensitively.
                CPUIDReadValueKeepList(o, "GPU", new List<string> { "GPU", "Global", "Hot Spot", "[GPU]" });
            }
            foreach (SENSOR o in ListSensorGpuUTI)
            {
                CPUIDReadValueKeepList(o, "GPU", new List<string> { "GPU", "Global", "Hot Spot", "[GPU]" });
            }
            foreach (SENSOR o in ListSensorGpuCLO)
            {
                CPUIDReadValue(o);

            }
            foreach (SENSOR2 o in ListSensorGpuCLO2)
            {
                CPUIDReadValue2(o);
            }
            foreach (SENSOR o in ListSensorGpuVOL)
            {
                CPUIDReadValue(o);
            }
            // GPU fans go into the same per-pass lists as the mainboard's.
            foreach (SENSOR o in ListSensorGpuTEM)
            {
                CPUIDReadDevice(o, 0);
                CPUIDReadDevice(o, 1);
            }
            foreach (SENSOR o in ListSensorDriveTEM)
            {
                CPUIDReadValue(o);
            }
            foreach (SENSOR o in ListSensorDriveUTI)
            {
                CPUIDReadValue(o);
            }
            foreach (SENSOR2 o in ListSensorDriveTEM2)
            {
                CPUIDReadValue2(o);
            }
            foreach (SENSOR2 o in ListSensorDriveUTI2)
            {
                CPUIDReadValue2(o);
            }
            CPUIDReadValues(ListSensorMemoryTEM);

            // Publishes the completed lists by swapping references, then starts new ones, so
            // readers never see a list still being filled. A device that reported no fans this
            // pass drops out of the published list.
            ListSensorFan = GetListSensorFan;
            ListSensorFanPWM = GetListSensorFanPWM;
            ListSensorFanMax = GListSensorFanMax;

            GetListSensorFan = new List<SENSOR>();
            GetListSensorFanPWM = new List<SENSOR>();
            if (nCPUIDStartSuccess == 0) { nCPUIDStartSuccess = 1; Console.WriteLine("ZEUS CAST: CPUID Start Success"); }
            if (hookup != null) hookup(1);
        }
        while (bRunThread);

        devIn_0 = 0; senCl_0 = 0; senIn_0 = 0; result_0 = false;
        devIn_2 = 0; senCl_2 = 0; senIn_2 = 0; result_2 = false; NuSen_2 = 0;
        devIn_3 = 0; senCl_3 = 0; NuSen_3 = 0; result_3 = false;

        // Reads every sensor of the descriptor's class into a fresh Lsensor list, keeping each
        // entry's index, name and value. The top-level name and Value come from index 0 only,
        // whatever sensorIndex holds. If index 0 does not read, they keep their previous values.
        void CPUIDReadValue2(SENSOR2 s)
        {
            int devIn = s.deviceIndex;
            int senCl = s.sensorClass;
            int numSen = 0;
            numSen = pSDK.GetNumberOfSensors(devIn, senCl);

            List<SENSOR> Ls = new List<SENSOR>();
            SENSOR s2 = new SENSOR();
            for (int senIn = 0; senIn < numSen; senIn++)
            {
                if (pSDK.GetSensorInfos(devIn, senIn, senCl, ref sensor_id, ref sensorname, ref iValue, ref fValue, ref fMinValue, ref fMaxValue) && fValue > (-CPUIDSDK.MAX_FLOAT))
                {
                    if (senIn == 0)
                    {
                        s.sensorName = sensorname;
                        s.Value = fValue;
                    }
                    s2 = new SENSOR();

                    s2.sensorIndex = senIn;
                    s2.sensorName = sensorname;
                    s2.Value = fValue;
                    Ls.Add(s2);

                }
            }

            s.Lsensor = Ls;
        }


        // Refreshes every sensor in the list that reads; one that does not keeps its last value.
        void CPUIDReadValues(List<SENSOR> Ls)
        {
            foreach (SENSOR s in Ls)
            {

                int devIn = s.deviceIndex;
                int senCl = s.sensorClass;
                int senIn = s.sensorIndex;

                if (pSDK.GetSensorInfos(devIn, senIn, senCl, ref sensor_id, ref sensorname, ref iValue, ref fValue, ref fMinValue, ref fMaxValue) && fValue > (-CPUIDSDK.MAX_FLOAT))
                {
                    s.Value = fValue;
                    s.sensorName = sensorname;
                }
            }
        }


        // Mode 0 reads class 12288 with unit RPM; any other mode reads class 24576. Only mode 1
        // adds to a list, so other modes read sensors but keep nothing. Scratch values are reset
        // before each call so nothing carries over from an earlier read.
        void CPUIDReadDevice(SENSOR s, int FanMode = 0)
        {
            int devIn = s.deviceIndex;
            string devName = s.deviceName;
            int senCl;
            if (FanMode == 0) senCl = 12288; else senCl = 24576;

            int numSen = pSDK.GetNumberOfSensors(devIn, senCl);


            var sensor = new SENSOR();
            for (int senIn = 0; senIn < numSen; senIn++)
            {
                sensor_id = 0;
                iValue = 0;
                sensorname = "";
                fValue = 0;
                fMinValue = 0;
                fMaxValue = 0;
                if (pSDK.GetSensorInfos(devIn, senIn, senCl, ref sensor_id, ref sensorname, ref iValue, ref fValue, ref fMinValue, ref fMaxValue) && fValue > (-CPUIDSDK.MAX_FLOAT))
                {
                    sensor = new SENSOR();

                    sensor.deviceIndex = devIn;
                    sensor.deviceName = devName;

                    sensor.sensorClass = senCl;
                    sensor.sensorIndex = senIn;
                    sensor.sensorName = sensorname;
                    sensor.Value = fValue;
                    if (FanMode == 0)
                    {
                        sensor.sensorValueUnit = "RPM";
                        GetListSensorFan.Add(sensor);
                    }
                    if (FanMode == 1)
                    {
                        sensor.sensorValueUnit = "%";
                        GetListSensorFanPWM.Add(sensor);
                    }
                }
            }

        }
        // Reads the fixed sensorIndex. Unlike CPUIDReadValues, a failed or invalid reading resets
        // Value to 0 and the name to empty, and the method returns 0.
        float CPUIDReadValue(SENSOR s)
        {

            devIn_0 = s.deviceIndex;
            senCl_0 = s.sensorClass;
            senIn_0 = s.sensorIndex;
            result_0 = pSDK.GetSensorInfos(devIn_0, senIn_0, senCl_0, ref sensor_id, ref sensorname, ref iValue, ref fValue, ref fMinValue, ref fMaxValue);
            if (result_0 && fValue > (-CPUIDSDK.MAX_FLOAT))
            {
                s.Value = fValue;
                s.sensorName = sensorname;
                return fValue;

            }
            else
            {
                s.Value = 0;
                s.sensorName = "";
                return 0;
            }
        }

        // Scans the class for the first sensor whose lowercased name equals find, so find must be
        // lowercase to match; for example, a sensor named "Package" matches "package". With no
        // match, it falls back to CPUIDReadValue at the fixed index.
        float CPUIDReadValueKeep(SENSOR s, string d, string find)
        {

            devIn_2 = s.deviceIndex;
            senCl_2 = s.sensorClass;
            senIn_2 = s.sensorIndex;
            NuSen_2 = pSDK.GetNumberOfSensors(devIn_2, senCl_2);
            for (int i = 0; i < NuSen_2; i++)
            {
                result_2 = pSDK.GetSensorInfos(devIn_2, i, senCl_2, ref sensor_id, ref sensorname, ref iValue, ref fValue, ref fMinValue, ref fMaxValue);
                if (sensorname.ToLower().Equals(find) && result_2 && fValue > (-CPUIDSDK.MAX_FLOAT))
                {
                    s.Value = fValue;
                    s.sensorName = sensorname;
                    return fValue;
                }
            }
            return CPUIDReadValue(s);
        }

        // Scans the class in index order and tries each name in strings against each sensor. The
        // first sensor with a matching name and a valid reading decides the result, so list order
        // matters only within one sensor.
        float CPUIDReadValueKeepList(SENSOR s, string d, List<string> strings)
        {

            devIn_3 = s.deviceIndex;
            senCl_3 = s.sensorClass;
            NuSen_3 = pSDK.GetNumberOfSensors(devIn_3, senCl_3);
            result_3 = false;
            for (int i = 0; i < NuSen_3; i++)
            {
                result_3 = pSDK.GetSensorInfos(devIn_3, i, senCl_3, ref sensor_id, ref sensorname, ref iValue, ref fValue, ref fMinValue, ref fMaxValue);
                foreach (string stri in strings)
                {
                    if (sensorname.ToLower().Equals(stri.ToLower()) && result_3 && fValue > (-CPUIDSDK.MAX_FLOAT))
                    {
                        // A name of exactly "GPU" keeps its own reading. Any other match takes the
                        // stored global reading once a "Global" sensor has been seen. Example:
                        // "Hot Spot" at 80 with a stored Global of 70 sets Value to 70 and the
                        // name to "Global", yet the method returns 80.
                        if (sensorname == "GPU")
                        {
                            s.sensorName = getGpuStr;
                            s.Value = fValue;

                        }
                        else if (getGlobalStr == "Global")
                        {
                            s.sensorName = getGlobalStr;
                            s.Value = getGlobalVal;
                        }
                        else
                        {
                            s.sensorName = sensorname;
                            s.Value = fValue;
                        }
                        return fValue;
                    }
                }
            }
            // No match: read the descriptor's fixed index, clearing it on failure.
            return CPUIDReadValue(s);
        }
    }

    /// <summary>
    /// Per-device snapshot entry: SDK index, class and name, plus one cpuidSensors per class,
    /// rebuilt each pass by CPUID_C.
    /// </summary>
    public class cpuidDevice
    {
        public cpuidDevice()
        {
            this.ss = new List<cpuidSensors>();
        }

        public int dIndex { get; set; }
        public uint dClass { get; set; }
        public string dName { get; set; }
        public List<cpuidSensors> ss { get; set; }


    }

    /// <summary>
    /// Readings of one class for one device: sToTal is the SDK's count and sv the readable subset.
    /// </summary>
    public class cpuidSensors
    {
        public cpuidSensors()
        {
            this.sv = new List<cpuidSensorValue>();
        }

        public int sToTal { get; set; }
        public int sClass { get; set; }
        public string sClassString { get; set; }
        public List<cpuidSensorValue> sv { get; set; }

    }
    /// <summary>
    /// One reading with its SDK index, id and min/max range.
    /// </summary>
    public class cpuidSensorValue
    {
        public int sIndex { get; set; }
        public int sensor_id { get; set; }
        public string sensorName { get; set; }
        public float iValue { get; set; }
        public float fValue { get; set; }
        public float fMinValue { get; set; }
        public float fMaxValue { get; set; }
    }


    /// <summary>
    /// Static, so every CPUID instance shares the same SDK object; Close on one instance closes it
    /// for all.
    /// </summary>
    public static CPUIDSDK pSDK = new CPUIDSDK();

    /// <summary>
    /// Enumerates SDK devices, recording per-class sensor counts and a cpuidDevice for each. It
    /// then sorts the devices, numbers them within each class and binds the fixed sensor
    /// descriptors through the class handlers. cpuidDevices must already be created.
    /// </summary>
    private void RefreshInformation_V()
    {
        ListDevice = new List<DEVICE>();
        List<DEVICE> CgetList = new List<DEVICE>();
        List<SENSOR_T> L_ST = new List<SENSOR_T>();
        int NbDevices = pSDK.GetNumberOfDevices();
        int device_index = 0;
        while (device_index < NbDevices)
        {
            uint device_class;
            {
                int slno;
                try
                {
                    slno = pSDK.GetDeviceClass(device_index);

                    // A negative class is logged and replaced by 0; a call that throws also yields
                    // 0.
                    if (slno < 0 || slno > uint.MaxValue) // 確保 slno 在合法範圍內
                    {
                        Console.WriteLine($"ZEUS CAST: Invalid device class value: {slno}. Defaulting to 0.");
                        slno = 0; // 默認值為 0
                    }

                    device_class = (uint)slno;
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"ZEUS CAST: Exception while getting device class for index {device_index}: {ex.Message}");
                    device_class = 0; // 默認值為 0
                }
            }
            string device_name = pSDK.GetDeviceName(device_index);

            // The DEVICE record queries class and name from the SDK again; the checked
            // device_class goes only to cpuidDevices.
            var o = new DEVICE
            {
                deviceIndex = device_index,

                deviceClass = Convert.ToUInt32(pSDK.GetDeviceClass(device_index)),
                deviceName = pSDK.GetDeviceName(device_index),

            };
            // Counts for the 17 classes, in the same order CPUID_C uses.
            L_ST.Add(Get_Sensor_number2(device_index, 4096));//電壓
            L_ST.Add(Get_Sensor_number2(device_index, 8192));//溫度
            L_ST.Add(Get_Sensor_number2(device_index, 12288));//風扇轉速
            L_ST.Add(Get_Sensor_number2(device_index, 16384));//電流
            L_ST.Add(Get_Sensor_number2(device_index, 20480));//功耗
            L_ST.Add(Get_Sensor_number2(device_index, 24576));//風扇佔空比
            L_ST.Add(Get_Sensor_number2(device_index, 28672));//泵佔空比
            L_ST.Add(Get_Sensor_number2(device_index, 32768));//水位
            L_ST.Add(Get_Sensor_number2(device_index, 36864));//位置
            L_ST.Add(Get_Sensor_number2(device_index, 40960));//容量
            L_ST.Add(Get_Sensor_number2(device_index, 45056)); //機箱開啟
            L_ST.Add(Get_Sensor_number2(device_index, 49152));//電平
            L_ST.Add(Get_Sensor_number2(device_index, 53248)); //串口計數器
            L_ST.Add(Get_Sensor_number2(device_index, 57344));//利用率
            L_ST.Add(Get_Sensor_number2(device_index, 61440)); //時鐘速度
            L_ST.Add(Get_Sensor_number2(device_index, 65536)); //帶寬
            L_ST.Add(Get_Sensor_number2(device_index, 69632)); //性能限制

            o.ListSensor_T = L_ST;
            // A fresh list for the next device, so each DEVICE keeps its own.
            L_ST = new List<SENSOR_T>();
            CgetList.Add(o);
            cpuidDevices.Add(new cpuidDevice()
            {
                dIndex = device_index,
                dClass = device_class,
                dName = device_name
            });
            device_index++;


        }
        // Sorted by class and then index, so the within-class count below needs only a single
        // pass.
        CgetList = CgetList.OrderBy(o => o.deviceClass).ThenBy(o => o.deviceIndex).ToList();

        // deviceClassTotal becomes a 1-based position within the class, not a total: devices of
        // classes 4, 32, 32 get 1, 1, 2.
        int lastClass = 0, countInClass = 0;
        foreach (var v in CgetList)
        {
            if (lastClass != v.deviceClass) { countInClass = 1; lastClass = (int)v.deviceClass; }
            else
            {
                countInClass++;
            }
            v.deviceClassTotal = countInClass;
        }

        ListDevice = CgetList;

        foreach (DEVICE Ls in ListDevice)
        {

            // Devices of classes other than these five are listed but get no descriptors.
            switch (Ls.deviceClass)
            {
                case 4:
                    devices_msi_af_Command_processor(Ls);
                    break;

                case 32:
                    devices_msi_af_Command_gpu(Ls);
                    break;

                case 1024:
                    devices_msi_af_Command_mainboard(Ls);
                    break;

                case 16:
                    devices_msi_af_Command_drive(Ls);
                    break;

                case 2048:
                    devices_msi_af_Command_memory(Ls);
                    break;
            }


        }
    }


    /// <summary>
    /// Pairs a sensor class with the device's count of sensors in it.
    /// </summary>
    private static SENSOR_T Get_Sensor_number2(int de, int Sn)
    {
        return new SENSOR_T(Sn, pSDK.GetNumberOfSensors(de, Sn));
    }



    /// <summary>
    /// Adds two kinds of descriptor per drive. SENSOR entries read one fixed index each pass, while
    /// SENSOR2 entries collect every sensor of the class. Only the temperature descriptors carry
    /// the device name.
    /// </summary>
    private void devices_msi_af_Command_drive(DEVICE device)
    {
        SENSOR sensorTEM = new SENSOR();
        SENSOR sensorUTI = new SENSOR();

        sensorTEM.deviceIndex = device.deviceIndex;
        sensorTEM.deviceName = device.deviceName;
        sensorTEM.sensorClass = 8192;
        sensorTEM.sensorIndex = 0;
        sensorTEM.sensorValueUnit = Temperature;

        sensorUTI.deviceIndex = device.deviceIndex;
        sensorUTI.sensorClass = 57344;
        sensorUTI.sensorIndex = 0;
        sensorUTI.sensorValueUnit = "%";


        ListSensorDriveTEM.Add(sensorTEM);
        ListSensorDriveUTI.Add(sensorUTI);


        SENSOR2 sensorTEM2 = new SENSOR2();
        SENSOR2 sensorUTI2 = new SENSOR2();

        sensorTEM2.deviceIndex = device.deviceIndex;
        sensorTEM2.deviceName = device.deviceName;
        sensorTEM2.sensorClass = 8192;
        sensorTEM2.sensorIndex = 0;
        sensorTEM2.sensorValueUnit = Temperature;

        sensorUTI2.deviceIndex = device.deviceIndex;
        sensorUTI2.sensorClass = 57344;
        sensorUTI2.sensorIndex = 0;
        sensorUTI2.sensorValueUnit = "%";

        ListSensorDriveTEM2.Add(sensorTEM2);
        ListSensorDriveUTI2.Add(sensorUTI2);



    }


    /// <summary>
    /// Memory temperatures are refreshed together through CPUIDReadValues, which keeps the last
    /// value when a read fails.
    /// </summary>
    private void devices_msi_af_Command_memory(DEVICE device)
    {

        SENSOR sensorTEM = new SENSOR();

        sensorTEM.deviceIndex = device.deviceIndex;
        sensorTEM.deviceName = device.deviceName;
        sensorTEM.sensorClass = 8192;
        sensorTEM.sensorIndex = 0;
        sensorTEM.sensorValueUnit = Temperature;


        ListSensorMemoryTEM.Add(sensorTEM);

    }

    /// <summary>
    /// Rebinds the shared mainboard descriptors. The temperature descriptor also drives the
    /// mainboard fan reads, which take their device index and name from it.
    /// </summary>
    private void devices_msi_af_Command_mainboard(DEVICE device)
    {
        sENSORmbTEM.deviceIndex = device.deviceIndex;
        sENSORmbTEM.deviceName = device.deviceName;
        sENSORmbTEM.sensorClass = 8192;
        sENSORmbTEM.sensorIndex = 0;
        sENSORmbTEM.sensorValueUnit = Temperature;

        sENSORmbUTI.deviceIndex = device.deviceIndex;
        sENSORmbUTI.sensorClass = 57344;
        sENSORmbUTI.sensorIndex = 0;
        sENSORmbUTI.sensorValueUnit = "%";

    }

    /// <summary>
    /// Appends one entry per descriptor list for this device, all at index 0. Temperature and
    /// utilisation are later matched by name, and index 0 is used only when no name matches.
    /// </summary>
    private void devices_msi_af_Command_gpu(DEVICE device)
    {
        SENSOR sensorTEM = new SENSOR();
        SENSOR sensorUTI = new SENSOR();
        SENSOR sensorCLO = new SENSOR();
        SENSOR sensorVOL = new SENSOR();

        sensorTEM.deviceIndex = device.deviceIndex;
        sensorTEM.deviceName = device.deviceName;
        sensorTEM.sensorClass = 8192;
        sensorTEM.sensorIndex = 0;
        sensorTEM.sensorValueUnit = Temperature;

        sensorUTI.deviceIndex = device.deviceIndex;
        sensorUTI.sensorClass = 57344;
        sensorUTI.sensorIndex = 0;
        sensorUTI.sensorValueUnit = "%";

        sensorCLO.deviceIndex = device.deviceIndex;
        sensorCLO.sensorClass = 61440;
        sensorCLO.sensorIndex = 0;
        sensorCLO.sensorValueUnit = "MHz";

        sensorVOL.deviceIndex = device.deviceIndex;
        sensorVOL.sensorClass = 4096;
        sensorVOL.sensorIndex = 0;
        sensorVOL.sensorValueUnit = "V";


        ListSensorGpuTEM.Add(sensorTEM);
        ListSensorGpuUTI.Add(sensorUTI);
        ListSensorGpuCLO.Add(sensorCLO);
        ListSensorGpuVOL.Add(sensorVOL);

        SENSOR2 sensorCLO2 = new SENSOR2();

        sensorCLO2.deviceIndex = device.deviceIndex;
        sensorCLO2.sensorClass = 61440;
        sensorCLO2.sensorIndex = 0;
        sensorCLO2.sensorValueUnit = "MHz";

        ListSensorGpuCLO2.Add(sensorCLO2);
    }

    /// <summary>
    /// Rebinds the shared processor descriptors; a later class-4 device in sort order overwrites an
    /// earlier one.
    /// </summary>
    private void devices_msi_af_Command_processor(DEVICE device)
    {
        sENSORcpuTEM.deviceIndex = device.deviceIndex;
        sENSORcpuTEM.deviceName = device.deviceName;
        sENSORcpuTEM.sensorClass = 8192;
        sENSORcpuTEM.sensorIndex = 0;
        sENSORcpuTEM.sensorValueUnit = Temperature;

        sENSORcpuUTI.deviceIndex = device.deviceIndex;
        sENSORcpuUTI.sensorClass = 57344;
        sENSORcpuUTI.sensorIndex = 0;
        sENSORcpuUTI.sensorValueUnit = "%";

        sENSORcpuCLO.deviceIndex = device.deviceIndex;
        sENSORcpuCLO.sensorClass = 61440;
        sENSORcpuCLO.sensorIndex = 0;
        sENSORcpuCLO.sensorValueUnit = "MHz";

        sENSORcpuPOW.deviceIndex = device.deviceIndex;
        sENSORcpuPOW.sensorClass = 20480;
        sENSORcpuPOW.sensorIndex = 0;
        sENSORcpuPOW.sensorValueUnit = "W";

        sENSORcpuVOL.deviceIndex = device.deviceIndex;
        sENSORcpuVOL.sensorClass = 4096;
        sENSORcpuVOL.sensorIndex = 0;
        sENSORcpuVOL.sensorValueUnit = "V";

        sENSORcpuCLO2.deviceIndex = device.deviceIndex;
        sENSORcpuCLO2.sensorClass = 61440;
        sENSORcpuCLO2.sensorIndex = 0;
        sENSORcpuCLO2.sensorValueUnit = "MHz";

        sENSORcpuVOL2.deviceIndex = device.deviceIndex;
        sENSORcpuVOL2.sensorClass = 4096;
        sENSORcpuVOL2.sensorIndex = 0;
        sENSORcpuVOL2.sensorValueUnit = "V";
    }

    /// <summary>
    /// deviceClassTotal holds the position within the class, set after sorting; ListSensor_T holds
    /// the per-class sensor counts.
    /// </summary>
    public class DEVICE
    {
        public int deviceIndex { get; set; }
        public int deviceClassTotal { get; set; }
        public uint deviceClass { get; set; }
        public string deviceName { get; set; }
        public List<SENSOR_T> ListSensor_T { get; set; }
    }

    public class SENSOR_T
    {
        public SENSOR_T()
        {
        }

        public SENSOR_T(int sensorClass, int sensorIndexTotal)
        {
            this.sensorClass = sensorClass;
            this.sensorIndexTotal = sensorIndexTotal;
        }

        public int sensorClass { get; set; }
        public int sensorIndexTotal { get; set; }
    }

    /// <summary>
    /// Descriptor of one sensor. Device index, class and index select the reading, and the poller
    /// writes Value and sensorName back into it.
    /// </summary>
    public class SENSOR
    {
        public int deviceIndex { get; set; }
        public string deviceName { get; set; }
        public int sensorClass { get; set; }
        public int sensorIndex { get; set; }
        public string sensorName { get; set; }
        public string sensorValueUnit { get; set; }
        public float Value { get; set; }
    }

    /// <summary>
    /// Like SENSOR, plus Lsensor, which holds every readable sensor of the class and is replaced on
    /// each read.
    /// </summary>
    public class SENSOR2
    {
        public SENSOR2()
        {
            this.Lsensor = new List<SENSOR>();
        }

        public int deviceIndex { get; set; }
        public string deviceName { get; set; }
        public int sensorClass { get; set; }
        public int sensorIndex { get; set; }
        public string sensorName { get; set; }
        public string sensorValueUnit { get; set; }
        public float Value { get; set; }
        public List<SENSOR> Lsensor { get; set; }
    }

}
