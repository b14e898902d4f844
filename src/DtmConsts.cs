using System;
using SELBERO.DTM.General;
using System.Drawing;
using CWBaseDefinitions;
using SELBERO.DTM.UCPROG1;
 // Do not add a namespace
using System.Runtime.InteropServices;
   // Do not change the following attributes

[ComVisible(false)]
internal class DtmConsts
{
    // Any settings should be defined as constants here

    public static readonly string CDEV_ICON = "UCPROG1.ICO";
    public static readonly DateTime  CDEV_DATE = new DateTime(2016, 4, 26); 

    public static readonly Color CCOLOR_DEFBACKCOLOR = Color.FromArgb(203, 205, 227);
   public static readonly Color CCOLOR_PFCOLOR = Color.FromArgb(70, 167, 150);

    // DTM class id and progId
    public const string CCLASSID = "C78BD9C8-13EE-46A6-9964-8B07338AF8CA";
    public const string CPROGID = "QuasaVik";

    // Configuration
    public const int CFUNCID_CONFIGURATION = 100;
    public const string CGUI_PROGID_CONFIGURATION = "QuasaVik.ConfigurationControl";
    public const string CGUI_CLASSID_CONFIGURATION = "79E57C09-A929-4918-8EDB-B2DFD474A3E0";

    // Help
    public const int CFUNCID_HELP = 190;

    // Monitor
    public const int CFUNCID_MONITOR = 200;
    public const string CGUI_PROGID_MONITOR = "QuasaVik.MonitorControl";
    public const string CGUI_CLASSID_MONITOR = "D6187DAE-53F5-49AA-B4D4-210635E46C41";

    // About
    public const int CFUNCID_ABOUT = 300;
    public const string CGUI_PROGID_ABOUT = "QuasaVik.AboutControl";
    public const string CGUI_CLASSID_ABOUT = "FFECA429-BA4C-4778-85EB-FE2C972B1321";

    // Device module id (DTIdentification.Module)
    public const string CDEV_MODULE = "UC-PROG1-USB";
   public const string CDEV_COMPANY = "DORDEVEL+QUADALIO GmbH";

	 public const string CREGBASE = @"SOFTWARE\SELBERO\DORDEVEL+QUADALIO\DTMS\" + CPROGID;

    public const int CUSB_VENDORID = 0x23A1;
    public const int CUSB_PRODUCTID = 0x0108;
    
    public const string CDEVDTM_VERSION = "1.4.0"; // Corresponds to DeviceUpdateTable.xml
    public const string CDEV_VERSION = "1.4.0.7"; // The dtm version

    internal static DeviceTypeInfo GetDTMInfo(string devname, string datapath)
    {
        // Prepare the dtm infos
        // This function is independent from the interop loader

        // Info for catalog

        DeviceTypeInfo info = new DeviceTypeInfo(devname, CDEV_COMPANY, "", "", "", DTMACCESS.HARDWARE, CDEVDTM_VERSION, CDEV_DATE);
        info.AddBusCategory(UCPROG1Consts.CPROTID_UCPROG1, UCPROG1Consts.CPROTNAME_UCPROG1, COMMTYPE.Communication);
        info.AddLanguage(LANGUAGE_ID.English);
        info.AddLanguage(LANGUAGE_ID.German);
        info.SetIcon(datapath + @"\" + CDEV_ICON);

        return info;
    }
}
