using System;
using System.Collections.Generic;

namespace SELBERO.DTM.USB
{
   /// <summary>
   /// The channel of the UC-Prog a report is meant for. The value is the code byte [4] of a report.
   /// </summary>
   public enum enumUCProg1UsbParameter
   {
      UART = 1
   }

   /// <summary>
   /// A UC-Prog1 adapter on the USB. The adapter exchanges reports laid out as
   /// [0] report id 0, [1] report count, [2] report index from 1, [3] payload length, [4] code, payload from [5].
   /// </summary>
   [System.Runtime.InteropServices.ComVisible(false)]
   public class HidDeviceUCProg1 : HidDevice
   {
      /// <summary>
      /// Length of one report of the UC-Prog.
      /// </summary>
      public const int REPORT_LENGTH = 64;

      /// <summary>
      /// Offset of the payload in a report.
      /// </summary>
      public const int REPORT_HEADER_LENGTH = 5;

      /// <summary>
      /// Write timeout used by WriteReport without timeout.
      /// </summary>
      public const int DEFAULT_WRITE_TIMEOUT = 1000;

      private DeviceMode m_DeviceMode;
      private ShareMode m_ShareMode;

      /// <summary>
      /// Get all UC-Prog1 adapters attached to the USB.
      /// </summary>
      /// <returns></returns>
      public static List<HidDeviceUCProg1> GetDeviceList()
      {
         List<HidDeviceUCProg1> toret = new List<HidDeviceUCProg1>();

         foreach (HidDevice device in HidDevices.Enumerate(DtmConsts.CUSB_VENDORID, DtmConsts.CUSB_PRODUCTID))
         {
            toret.Add(new HidDeviceUCProg1(device, DeviceMode.NonOverlappedTimeout, ShareMode.Exclusive));
         }

         return toret;
      }

      /// <summary>
      /// Create a UC-Prog1 access on an attached device. The device is opened by OpenDevice.
      /// </summary>
      /// <param name="device">The attached device</param>
      /// <param name="mode">Read and write mode used by OpenDevice</param>
      /// <param name="share">Share mode used by OpenDevice</param>
      public HidDeviceUCProg1(HidDevice device, DeviceMode mode, ShareMode share) : base(device)
      {
         m_DeviceMode = mode;
         m_ShareMode = share;
      }

      /// <summary>
      /// The firmware version of the adapter.
      /// </summary>
      public string Version
      {
         get { return Attributes.Version; }
      }

      /// <summary>
      /// Open the adapter with the modes given at construction.
      /// </summary>
      /// <exception cref="System.IO.IOException">The adapter could not be opened</exception>
      public void OpenDevice()
      {
         OpenDevice(m_DeviceMode, m_DeviceMode, m_ShareMode);

         if (!IsOpen)
         {
            throw new System.IO.IOException("UC-Prog1 USB device " + SerialNumber + " could not be opened");
         }
      }

      /// <summary>
      /// Frame the data into one output report for the given channel.
      /// </summary>
      /// <param name="parameter">The channel, written to the code byte</param>
      /// <param name="data">The payload</param>
      /// <returns></returns>
      public HidReport GetReport(enumUCProg1UsbParameter parameter, byte[] data)
      {
         int length = 0;
         byte[] reportdata;

         if (data != null) { length = data.Length; }

         if (length > 255)
         {
            throw new ArgumentException("UC-Prog1 report payload longer than 255 bytes", "data");
         }

         reportdata = new byte[Math.Max(REPORT_LENGTH, REPORT_HEADER_LENGTH + length)];
         reportdata[0] = 0;                  // report id
         reportdata[1] = 1;                  // report count
         reportdata[2] = 1;                  // report index
         reportdata[3] = (byte)length;       // payload length
         reportdata[4] = (byte)parameter;    // code

         if (length > 0)
         {
            Array.Copy(data, 0, reportdata, REPORT_HEADER_LENGTH, length);
         }

         return new HidReport(reportdata);
      }

      /// <summary>
      /// Write a report to the adapter with the default timeout.
      /// </summary>
      /// <param name="report"></param>
      /// <returns>true if the report was written</returns>
      public bool WriteReport(HidReport report)
      {
         string errorMessage;

         return WriteReport(report, DEFAULT_WRITE_TIMEOUT, out errorMessage);
      }

      /// <summary>
      /// Write a report to the adapter.
      /// </summary>
      /// <param name="report"></param>
      /// <param name="timeout">Timeout in ms</param>
      /// <param name="errorMessage">The reason of a failed write, "" otherwise</param>
      /// <returns>true if the report was written</returns>
      public bool WriteReport(HidReport report, int timeout, out string errorMessage)
      {
         bool ret = false;

         errorMessage = "";

         if (report == null || report.Data == null)
         {
            errorMessage = "No report data";
         }
         else if (!IsOpen)
         {
            errorMessage = "USB device not open";
         }
         else
         {
            try
            {
               ret = Write(report.Data, timeout);
               if (!ret)
               {
                  errorMessage = "USB write failed";
               }
            }
            catch (Exception ex)
            {
               ret = false;
               errorMessage = ex.Message;
            }
         }

         return ret;
      }

      /// <summary>
      /// Read the next input report of the adapter.
      /// </summary>
      /// <param name="timeout">Timeout in ms</param>
      /// <returns>The report; its ReadStatus tells whether one came</returns>
      public HidReport ReadReport(int timeout)
      {
         HidReport toret;

         if (!IsOpen)
         {
            toret = new HidReport(HidDeviceData.ReadStatus.NotConnected);
         }
         else
         {
            HidDeviceData data = Read(timeout);
            toret = new HidReport(data.Data, data.Status);
         }

         return toret;
      }

      /// <summary>
      /// Drop all pending input reports.
      /// </summary>
      public void FlushAll()
      {
         if (IsOpen)
         {
            while (Read(1).Status == HidDeviceData.ReadStatus.Success) { }
         }
      }
   }
}
