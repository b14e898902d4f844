/*
 * Talks to a UC-Prog1 HID USB device by queuing transactions that a background thread sends one at
 * a time as UART reports. Each response may span several input reports, which the thread joins and
 * cuts at the last CR before handing the text back. Results reach each caller's response delegate
 * through the job manager, which also shows a cancellable progress window for long or open-ended
 * timeouts. m_CommLock guards the device handle, the queue, the pending transaction and its error
 * code, which that thread, Cancel and Close all touch. Callers may call SetPort, then Open before
 * TransactionRequest, optionally PrepareClose, and finally Close or Dispose.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CWGenericBase;
using System.Threading;
using System.Collections;
using System.IO.Ports;
using Microsoft.Win32;
using CWBaseDefinitions;
using CodeWrights.JobManager;
using SELBERO.DTM.General;
using SELBERO.DTM.USB;

namespace SELBERO.DTM.UCPROG1
{
   [System.Runtime.InteropServices.ComVisible(false)]
   class UCPROG1RS232Communication : BaseClass
   {
      /// <summary>
      /// Serial number of the chosen device; empty means Open takes the first matching device
      /// found.
      /// </summary>
      private string m_SelectedPort = "";
      /// <summary>
      /// Transaction the comm thread is working on; null means none, or that a Cancel has already
      /// taken it and answered it, which the thread checks before answering itself.
      /// </summary>
      private UCPROG1TransactionData m_PendingData = null;
      /// <summary>
      /// Upper bound on send attempts per transaction, counting the first one; with 2, a failed
      /// transaction is sent at most twice.
      /// </summary>
      private int m_PendingRetryCountMax = 2;
      /// <summary>
      /// FIFO of queued UCPROG1TransactionData; Close replaces it, so queued requests are dropped
      /// and their delegates are never called.
      /// </summary>
      private ArrayList m_TransactionCol;
      private HidDeviceUCProg1 m_USBComm = null;

      /// <summary>
      /// Guards m_USBComm, m_TransactionCol, m_PendingData and the CommError of the pending
      /// transaction.
      /// </summary>
      private object m_CommLock = new object();
      private DtmComm m_Comm;
      private clsJobManager m_JobManager;
      /// <summary>
      /// Guards m_FrmCommunicationActive, which the job-manager thread creates and the comm thread
      /// hands off for closing.
      /// </summary>
      private object m_FrmCommunicationLock = new object();
      private Thread m_CommThread = null;
      private frmCommunicationActive m_FrmCommunicationActive = null;
      private bool m_FrmCommunicationActiveVisible = false;
      /// <summary>
      /// Timeout of the latest long or negative transaction, passed to the progress window when it
      /// is created.
      /// </summary>
      private int m_Timeout;

      public UCPROG1RS232Communication(DtmComm comm, CWTracer tracer) : base(tracer)
      {
         Tracer.TraceIn();

         m_JobManager = comm.DTMModule.JobManager;
         m_TransactionCol = new ArrayList();
         m_Comm = comm;

         try
         {
            // Reads USBRetryCount under the current user's DTM key, defaulting to "2"; a value
            // that does not convert falls back to 2 in the catch.
            m_PendingRetryCountMax = Convert.ToInt32(ToolFunctions.GetRegValue(Registry.CurrentUser, DtmConsts.CREGBASE, "USBRetryCount", "2"));
         }
         catch
         {
            m_PendingRetryCountMax = 2;
         }

         Tracer.TraceOut();
      }

      protected override bool Dispose(bool disposing)
      {
         bool ret = false;

         Tracer.TraceIn();

         // Only an explicit dispose closes the device and stops the thread; the references are
         // cleared in both cases.
         if (disposing)
         {
            Close();
         }

         m_CommThread = null;
         m_Comm = null;
         ret = true;

         Tracer.TraceOut();
         return ret;
      }

      /// <summary>
      /// Get a list of all available UC-Prog Hid devices.
      /// </summary>
      /// <returns></returns>
      internal static System.Collections.Generic.List<HidDeviceUCProg1> GetAvailablePorts()
      {
         System.Collections.Generic.List<HidDeviceUCProg1> portList = new System.Collections.Generic.List<HidDeviceUCProg1>();

         // Keeps only devices whose USB vendor and product ids match the UC-Prog1; the list is
         // empty when none is attached.
         foreach (HidDeviceUCProg1 deviceInfoItem in HidDeviceUCProg1.GetDeviceList())
         {
            if (deviceInfoItem.Attributes.ProductId == DtmConsts.CUSB_PRODUCTID && deviceInfoItem.Attributes.VendorId == DtmConsts.CUSB_VENDORID)
            {
               portList.Add(deviceInfoItem);
            }
         }


         return portList;
      }

      /// <summary>
      /// Select a uc-prog hid device by its serial number
      /// </summary>
      /// <param name="serial"></param>
      /// <returns></returns>
      public bool SetPort(string serial)
      {
         bool ret = false;

         Tracer.TraceIn();

         System.Collections.Generic.List<HidDeviceUCProg1> portList = UCPROG1RS232Communication.GetAvailablePorts();

         // An empty serial is accepted only while at least one device is attached; a non-empty one
         // must match an attached device's serial, otherwise the selection is left unchanged and
         // false is returned. An already open connection is not switched, because Open only reads
         // m_SelectedPort while m_USBComm is null.
         if (serial == "")
         {
            if (portList.Count > 0)
            {
               m_SelectedPort = "";
               ret = true;
            }
         }
         else
         {
            foreach (HidDevice portdata in portList)
            {
               if (portdata.SerialNumber == serial)
               {
                  m_SelectedPort = serial;
                  ret = true;
                  break;
               }
            }

         }

         Tracer.TraceOut();
         return ret;
      }

      /// <summary>
      /// Open the UC-Prog USB connection. Each USB of the selected type is examined for availibility
      /// This is not performance optimal, but act against intermidiate unpluggings
      /// </summary>
      /// <returns></returns>
      public bool Open()
      {
         bool ret = false;
         HidDevice findedPort;

         Tracer.TraceIn();

         System.Threading.Monitor.Enter(m_CommLock);
         try
         {
            // An open connection makes this return true at once, without rescanning devices or
            // starting a second thread.
            ret = m_USBComm != null;
            if (m_USBComm == null)
            {
               findedPort = null;

               System.Collections.Generic.List<HidDeviceUCProg1> comPortList = UCPROG1RS232Communication.GetAvailablePorts();

               // The device list is read again on every open, so a device unplugged after SetPort
               // is simply not found and Open returns false.
               if (m_SelectedPort == "")
               {
                  if (comPortList.Count > 0)
                  {
                     findedPort = comPortList[0];
                  }
               }
               else
               {
                  foreach (HidDevice portdata in comPortList)
                  {
                     if (portdata.SerialNumber == m_SelectedPort)
                     {
                        findedPort = portdata;
                        break;
                     }
                  }

               }

               if (findedPort != null)
               {
                  try
                  {
                     // Exclusive share mode keeps other handles off the device while this
                     // connection is open.
                     m_USBComm = new HidDeviceUCProg1(findedPort, DeviceMode.NonOverlappedTimeout, ShareMode.Exclusive);
                     m_USBComm.OpenDevice();
                     ret = true;
                  }
                  catch (Exception ex)
                  {
                     // On an open failure the half-built handle is disposed and cleared, so no
                     // thread is started and the error text goes to the DTM error event instead of
                     // being thrown.
                     try
                     {
                        if (m_USBComm != null)
                        {
                           m_USBComm.Dispose();
                        }
                     }
                     catch { }
                     m_USBComm = null;

                     try { m_Comm.DTMModule.Events.OnErrorMessage(ex.Message); }
                     catch { }
                  }

                  if (m_USBComm != null)
                  {
                     // The comm thread is started only after the device has opened; it runs until
                     // Close aborts it.
                     m_CommThread = new Thread(new ParameterizedThreadStart(CommThreadExcutor));
                     m_CommThread.Start();
                  }
               }

            }
         }
         finally
         {
            System.Threading.Monitor.Exit(m_CommLock);
         }

         Tracer.TraceOut();
         return ret;
      }


      /// <summary>
      /// Close the UC-Prog USB connection and stop the communication thread
      /// </summary>
      public void Close()
      {
         Tracer.TraceIn();
         lock (m_CommLock)
         {
            // Nothing happens when already closed, so calling Close twice is harmless.
            if (m_USBComm != null)
            {
               // Close the port
               m_USBComm.Dispose();
               m_USBComm = null;


               // Drops queued transactions without answering them; a transaction already in flight
               // sees a null device and ends with NotConnected.
               m_TransactionCol = new ArrayList();
               if (m_CommThread != null)
               {
                  // The thread catches ThreadAbortException and leaves its loop; this runs while
                  // m_CommLock is held, so the thread cannot be inside a locked step at that
                  // moment.
                  m_CommThread.Abort();
                  m_CommThread = null;
               }
            }
         }
         Tracer.TraceOut();
      }

      /// <summary>
      /// Reset the UC-Prog to configuration mode
      /// </summary>
      /// 
      internal void PrepareClose()
      {
         Tracer.TraceIn();
         byte[] senddata = null;

         lock (m_CommLock)
         {
            if (m_USBComm != null)
            {
               // UC-Prog needs a CR LF at the end of each command

               senddata = new byte[6];
               senddata[0] = 0x51; //'Q'
               senddata[1] = 0x55; //'U'
               senddata[2] = 0x49; //'I'
               senddata[3] = 0x54; //'T'
               senddata[4] = 0x0D; //cr
               senddata[5] = 0x0A; //lf

               // The command is wrapped in a UART report and written under the lock; nothing is
               // sent when the device is not open.
               m_USBComm.WriteReport(m_USBComm.GetReport(enumUCProg1UsbParameter.UART, senddata));
            }
         }

         // Logging happens after the lock is released, matching the rule in DoLog.
         if (senddata != null) { DoLog("Write: " + ToolFunctions.ByteToString(senddata)); }

         Tracer.TraceOut();
      }

      /// <summary>
      /// Send any pending transaction to the UC-Program.
      /// </summary>
      private void CommThreadExcutor(object state)
      {
         // Runs until Close aborts it; each pass takes at most one transaction, then sleeps 10 ms.
         while (true)
         {
            UCPROG1TransactionData pendingdata = null;

            try
            {
               int retrycount;

               // Prepare the transaction
               lock (m_CommLock)
               {
                  // Taking the head of the list keeps requests in the order TransactionRequest
                  // added them; m_PendingData is set in the same lock so a Cancel can find it.
                  if (m_TransactionCol.Count > 0)
                  {
                     pendingdata = (UCPROG1TransactionData)m_TransactionCol[0];
                     m_PendingData = pendingdata;

                     m_TransactionCol.Remove(pendingdata);
                  }
               }



               if (pendingdata != null)
               {
                  // Send the transaction
                  // Do not use a timeout but use the count of transmissions

                  retrycount = 0;
                  // Sends again while the transaction has not been cancelled, the attempt limit is
                  // not reached and the last attempt set an error. With the default of 2, a failed
                  // read leads to one resend, and the error of the second attempt is the one
                  // reported.
                  do
                  {
                     lock (m_CommLock)
                     {
                        // A retry starts without the error of the attempt before, unless a Cancel has taken the transaction
                        if (m_PendingData == pendingdata) { pendingdata.Info.CommError = COMMUNICATION_ERROR.NONE; }
                     }
                     SendNextTransaction(pendingdata);
                     retrycount++;
                  } while (m_PendingData != null && retrycount < m_PendingRetryCountMax && pendingdata.Info.CommError != COMMUNICATION_ERROR.NONE);

                  lock (m_CommLock)
                  {
                     // When a Cancel took the transaction during sending, it has already answered
                     // it, so the thread drops it here to avoid a second answer.
                     if (m_PendingData != pendingdata)
                     {
                        pendingdata = null;
                     }
                     m_PendingData = null;
                  }

                  if (pendingdata != null)
                  {
                     DoTransactionResponse(pendingdata);
                     pendingdata = null;
                  }
               }

               // The short sleep keeps the idle loop from spinning on an empty queue.
               Thread.Sleep(10);
            }
            catch (ThreadAbortException)
            {
               // Thread should stop her work
               break;
            }
            catch
            {
               // A transaction that an exception has ended is answered as an abort, as a Cancel answers it
               OnCancelClick(this, EventArgs.Empty);
            }
         }
      }


      /// <summary>
      /// Close any pending progress window, dequeue any pending job ant try to report a response
      /// </summary>
      /// <param name="respdata"></param>

      private void DoTransactionResponse(UCPROG1TransactionData respdata)
      {
         frmCommunicationActive frm = null;
         AsyncCloseWindowJob closejob;
         AsyncResponseJob responsejob;

         Tracer.TraceIn();

         // The window reference is taken and cleared under its lock, so only one caller, either
         // the comm thread or Cancel, ever gets to close a given window.
         lock (m_FrmCommunicationLock)
         {
            frm = m_FrmCommunicationActive;
            m_FrmCommunicationActive = null;
            m_FrmCommunicationActiveVisible = false;
         }

         if (frm != null)
         {
            closejob = new AsyncCloseWindowJob(new delAsyncJobExecute(this.CloseCommunicationWindow),frm);
            // When the job manager does not accept the job, the window is closed on the calling
            // thread instead.
            if (!m_JobManager.QueueJob(closejob))
            {
               CloseCommunicationWindow(closejob, false);
            }
         }


         {
            responsejob = new AsyncResponseJob(new delAsyncJobExecute(this.TransactionResponsExecutor), respdata);
            // Same fallback for the response: if queueing fails, the delegate runs synchronously
            // on the calling thread.
            if (!m_JobManager.QueueJob(responsejob))
            {
               TransactionResponsExecutor(responsejob, false);
            }
         }

         Tracer.TraceOut();


      }

      /// <summary>
      /// Handles the progress window's Cancel and exceptions on the comm thread. It marks the
      /// pending transaction USER_ABORT and clears m_PendingData under the lock, which ends the
      /// retry loop, stops SendNextTransaction's read loop at its next check, and stops the comm
      /// thread from answering a second time.
      /// </summary>
      private void OnCancelClick(object sender, EventArgs e)
      {
         UCPROG1TransactionData pendingdata = null;

         lock (m_CommLock)
         {
            if (m_PendingData != null)
            {
               m_PendingData.Info.CommError = COMMUNICATION_ERROR.USER_ABORT;
               pendingdata = m_PendingData;
               m_PendingData = null;
            }
         }

         if (pendingdata != null)
         {
            DoTransactionResponse(pendingdata);
         }
      }

      private bool CloseCommunicationWindow(clsAsyncJob job, bool bSynchronous)
      {
         AsyncCloseWindowJob cjob = job as AsyncCloseWindowJob;

         if (cjob != null)
         {
            frmCommunicationActive frmcommsend = cjob.Frm;

            if (frmcommsend != null)
            {
               // The handler is detached first so the closed window no longer triggers
               // OnCancelClick.
               frmcommsend.OnCancelClick -= new EventHandler(this.OnCancelClick);
               frmcommsend.Close();
               frmcommsend.Dispose();
            }
         }
         return true;
      }

      /// <summary>
      /// Runs as a job-manager job queued by SendNextTransaction.
      /// </summary>
      private bool ShowCommunicationWindow(clsAsyncJob job, bool bSynchronous)
      {
         lock (m_FrmCommunicationLock)
         {
            // Not for a transaction that has already been answered or cancelled
            if (m_FrmCommunicationActive == null && m_PendingData != null)
            {
               // The window title data come from the DTM module and the COMPORT entry of the
               // DTMINFO dataset; m_Timeout is the timeout of the transaction that asked for the
               // window.
               m_FrmCommunicationActive = new frmCommunicationActive(m_Comm.DTMModule.Resource, m_Comm.DTMModule.DtmDeviceName, m_Comm.BOModule.GetObject(DATASET.DTMINFO, (int)DTMINFOINDEXES.COMPORT).String, m_Timeout);
               m_FrmCommunicationActive.OnCancelClick += new EventHandler(this.OnCancelClick);
               m_FrmCommunicationActive.Show();
            }
         }

         return true;
      }

      private void DoLog(string text)
      {
         // Do not use comm function as this would lead to a dead-lock
         try { m_Comm.DoLog(text); }
         catch { }
      }


      /// <summary>
      /// This job is contained in a job from the job manager. The job manager thread is 
      /// the thread of the comm or monitor control. This job execution function will trigger the response
      /// event handlers of the opening UI.
      /// </summary>
      /// <param name="job"></param>
      /// <param name="bSynchronous"></param>
      /// <returns></returns>
      private bool TransactionResponsExecutor(clsAsyncJob job, bool bSynchronous)
      {
         // Any other job type is ignored; the return value is always true.
         AsyncResponseJob respjob = job as AsyncResponseJob;

         if (respjob != null)
         {
            // The delegate receives the Info, whose CommError and response data the comm thread or
            // a Cancel have already set.
            respjob.ReponseData.ResponsDelegate(respjob.ReponseData.Info);
         }
         return true;
      }


      /// <summary>
      /// Create the data string for the UC-Prog.
      /// </summary>
      /// <param name="transinfo"></param>
      /// <returns></returns>
      private byte[] GetSendData(UCPROG1TransactionInfo transinfo, out int maxrcvcount)
      {
         byte[] senddata = null;
         int length = 0;
         String UCPROGCommandString = "";
         bool bUDC;
         UCPROG1ConnectInfo conninfo;

         // Only UCPROG1ConnectInfo context can mark the device as "UDC"; any other context keeps
         // upper case.
         conninfo = transinfo.ContextInfo as UCPROG1ConnectInfo;
         bUDC = false;
         if (conninfo != null) { bUDC = conninfo.DeviceType == "UDC"; }


         maxrcvcount = 0;
         // maxrcvcount selects how the reply is read: 0 means one CR-terminated reply, 128 means
         // the reply must hold at least 128 CR-separated parts. For EEP_GET the command becomes
         // "EEPGET,64" with maxrcvcount 128; RADIO_OUT sends "*!A"; NULL sends only the request
         // data; other commands send their enum name without underscores.
         switch (transinfo.Cmd)
         {
            case UCPROG1CMD.TEMP_GET:
            case UCPROG1CMD.EEP_GET:
               maxrcvcount = 128;
               UCPROGCommandString = transinfo.Cmd.ToString().Replace("_", "") + ",64";
               break;

            case UCPROG1CMD.RADIO_OUT:
               UCPROGCommandString = "*!A";
               break;

            case UCPROG1CMD.NULL:
               break;

            default:
               UCPROGCommandString = transinfo.Cmd.ToString().Replace("_", "");
               break;
         }

         if (bUDC)
         {
            // For the UDC the collection functions must be lower case
            UCPROGCommandString = UCPROGCommandString.ToLower();
         }


         // One byte is reserved for the closing CR, which is written last into the final byte.
         if (transinfo.Cmd != UCPROG1CMD.NULL)
         {
            // Add the length of the command string
            length = UCPROGCommandString.Length + 1;
         }

         if (transinfo.CmdRequestData != null)
         {
            // Each request string adds its length plus one byte for the '='.
            length += transinfo.CmdRequestData.Length + 1;
         }
         else if (transinfo.Cmd == UCPROG1CMD.NULL)
         {
            // Only the CR
            length = 1;
         }

         // Example: RADIO_OUT with data "12" gives 4 + 3 = 7 bytes, "*!A=12" plus CR; NULL with
         // data "AB" gives 0 + 3 = 3 bytes, "AB" plus CR; NULL with null or empty data gives a
         // single CR.
         senddata = new byte[length];

         if (transinfo.Cmd != UCPROG1CMD.NULL)
         {
            System.Text.Encoding.ASCII.GetBytes(UCPROGCommandString).CopyTo(senddata, 0);

            if (transinfo.CmdRequestData != null)
            {
               // The '=' goes right after the command; an empty request string still sends "CMD="
               // followed by CR.
               senddata[UCPROGCommandString.Length] = (byte)'=';

               if (transinfo.CmdRequestData != "")
               {
                  System.Text.Encoding.ASCII.GetBytes(transinfo.CmdRequestData).CopyTo(senddata, UCPROGCommandString.Length + 1);
               }

            }
         }
         else
         {
            if (transinfo.CmdRequestData != null && transinfo.CmdRequestData != "")
            {
               System.Text.Encoding.ASCII.GetBytes(transinfo.CmdRequestData).CopyTo(senddata, 0);
            }
         }

         senddata[length - 1] = 0x0D; //cr


         return senddata;
      }


      /// <summary>
      /// Send a transaction request to the UC-Program.
      /// </summary>
      private void SendNextTransaction(UCPROG1TransactionData pendingdata)
      {
         bool readResponse = false;
         string logdatastr = "";
         int maxrcvcount=0;
         // GetSendData always returns an array, so the null check below never skips the send.
         byte[] senddata = GetSendData(pendingdata.Info, out maxrcvcount);

         if (senddata != null)
         {
            logdatastr = ToolFunctions.ByteToString(senddata);
            if (logdatastr != "") { DoLog("Write: " + logdatastr); }

            // Negative timeouts also fall under the 200 ms rule, so they read in 400 ms slices.
            int eolMissTime = pendingdata.Info.Timeout;
            // Timeouts of 200ms or less are replaced by 400ms
            if (eolMissTime <= 200) { eolMissTime = 400; }

            string errorMessage = "";
            HidReport response = null;

            // Send data to uc-prog
            lock (m_CommLock)
            {
               if (m_USBComm != null)
               {
                  response = m_USBComm.GetReport(enumUCProg1UsbParameter.UART, senddata);
                  // Flushing before the write discards stale input, so the first report read
                  // belongs to this command.
                  m_USBComm.FlushAll();
                  // 200 ms is the write timeout; errorMessage is filled only on a failed write.
                  readResponse = m_USBComm.WriteReport(response, 200, out errorMessage);
               }
               else
               {
                  readResponse = false;
               }
            }

            if (readResponse)
            {
               // First wait for response

               if (pendingdata.Info.Timeout > 10000 || pendingdata.Info.Timeout < 0)
               {
                  // Monitor has to result in a response or in an abort
                  // Do not allow monitor in non blocking context as this would lead to to permanent command stream

                  m_Timeout = pendingdata.Info.Timeout; // Maybe different if more than one command is to be transfered
                  // The show job runs on the job-manager thread and creates the window only if the
                  // transaction is still pending then.
                  m_FrmCommunicationActiveVisible = true;
                  m_JobManager.QueueJob(new clsAsyncJob(0, "Show connect window", new delAsyncJobExecute(this.ShowCommunicationWindow)));
               }

               byte[] fullrcvdata = null;

               int numberOfReceivedResponses = 0;
               while (true)
               {
                  readResponse = false;

                  do
                  {
                     lock (m_CommLock)
                     {
                        // A device closed meanwhile yields a NotConnected report, which leaves the
                        // inner loop and becomes an error below.
                        if (m_USBComm != null)
                        {
                           response = m_USBComm.ReadReport(eolMissTime);
                        }
                        else
                        {
                           response = new HidReport(HidDeviceData.ReadStatus.NotConnected);
                           break;
                        }

                        // A Cancel has set CommError, so reading stops without waiting for more
                        // data.
                        if (pendingdata.Info.CommError != COMMUNICATION_ERROR.NONE)
                        {
                           break;
                        }

                     }

                     // The lock is left for a moment between the reads, so that a Cancel can take it
                     Thread.Sleep(1);

                     // this enables repeated monitor calls without interruption by socket timeouts
                  } while (m_FrmCommunicationActiveVisible && response.ReadStatus == HidDeviceData.ReadStatus.WaitTimedOut && pendingdata.Info.Timeout < 0);


                  if (response.ReadStatus == HidDeviceData.ReadStatus.Success)
                  {
                     // At least six bytes are needed because bytes 3, 4 and 5 of the report are
                     // read: byte 3 is the payload length, and 0xFF in byte 4 marks an error code
                     // in byte 5.
                     if (response.Data != null && response.Data.Length >= 6)
                     {
                        if (response.Data[3] == 0)
                        {
                           
                           errorMessage = "<no response>";
                          
                        }
                        else
                        {
                           if (response.Data[4] == 0xFF) // RF_ERR_CODE (Error code in payload)
                           {
                              errorMessage = "RF Errorcode " + response.Data[5];
                           }
                           else
                           {
                              // ignore extra bytes with unknown format and/or content
                              // either wait for next input report or process data if complete

                 
                              readResponse = true;
                         
                           }
                        }
                     }
                     else
                     {
                        errorMessage = "Invalid response length";
                     }
                  }
                  else
                  {
                     errorMessage = "USB ERROR: " + response.ReadStatus.ToString();
                  }

                  if (readResponse)
                  {
                     // save payload to extra byte array for later combined analysis
                     byte[] responseDataArray = new byte[response.Data[3]];
                     byte[] fullrcvdata2 = null;

                     for (int chlidx = 0; chlidx < responseDataArray.Length; chlidx++)
                     {
                        responseDataArray[chlidx] = response.Data[HidDeviceUCProg1.REPORT_HEADER_LENGTH + chlidx];
                     }
                     if (fullrcvdata == null)
                     {
                        fullrcvdata = new byte[responseDataArray.Length];
                        responseDataArray.CopyTo(fullrcvdata, 0);
                     }
                     else
                     {
                        fullrcvdata2 = new byte[fullrcvdata.Length];
                        fullrcvdata.CopyTo(fullrcvdata2, 0);
                        fullrcvdata = new byte[fullrcvdata2.Length + responseDataArray.Length];
                        fullrcvdata2.CopyTo(fullrcvdata, 0);
                        responseDataArray.CopyTo(fullrcvdata, fullrcvdata2.Length);
                     }

                     // While byte 2 is below byte 1 more reports belong to this reply; continue
                     // skips the log and exit check and reads the next report.
                     if (response.Data[2] < response.Data[1])
                     {
                        //  yet not all transmitted
                        //  wait for next report
                        continue;
                     }
                     else
                     {
                        // complete response transfered (all expected input reports have been recieved)
                        // analyze concatenated payloads to get actual return value
                        
                        

                        // analyze responsedatastr
                        string responsedatastr = "";
                        int UCPROGResponseeolmarker = 0;

                        UCPROGResponseeolmarker = fullrcvdata.Length;
                        // The loop keeps the position of the last CR, not the first. Example:
                        // payload "A\rB\r" gives marker 3 and text "A\rB"; with no CR the whole
                        // payload is used, and a lone leading CR gives empty text.
                        for (int chlidx = 0; chlidx < fullrcvdata.Length; chlidx++)
                        {
                           // Determine the '\r'
                           if (fullrcvdata[chlidx] == 0x0D)
                           {
                              UCPROGResponseeolmarker = chlidx;
                           }
                        }


                        if (UCPROGResponseeolmarker > 0)
                        {
                           responseDataArray = new byte[UCPROGResponseeolmarker];
                           for (int chlidx = 0; chlidx < UCPROGResponseeolmarker; chlidx++)
                           {
                              responseDataArray[chlidx] = fullrcvdata[chlidx];
                           }

                           responsedatastr = ToolFunctions.ByteToString(responseDataArray);
                           logdatastr = responsedatastr;
                           logdatastr += "<CR>";

                           if (responseDataArray.Length == 1)
                           {
                              logdatastr += " (HEX=" + responseDataArray[0].ToString("X2") + ")";
                           }

                        }
                        else
                        {
                           logdatastr = "<CR>";
                        }



                        // A single-reply command is finished after the first complete reply,
                        // because 1 is greater than maxrcvcount 0.
                        if (maxrcvcount == 0)
                        {
                           pendingdata.Info.SetCmdResponseData(responsedatastr);
                           numberOfReceivedResponses++;
                        }
                        else
                        {
                           string[] responseParts;

                           responseParts = responsedatastr.Split('\r');
                           logdatastr = "";
                           try
                           {
                              foreach (string data in responseParts)
                              {
                                 DoLog(data + "<CR>");
                              }
                           }
                           catch { }

                           // With fewer than 128 parts the loop keeps reading, and later reports
                           // are appended to the same buffer, so the check is repeated over all
                           // data. Setting the count to 129 ends the loop.
                           if (responseParts.Length >= maxrcvcount)
                           {
                              pendingdata.Info.SetCmdResponseData(responsedatastr);
                              numberOfReceivedResponses = maxrcvcount + 1;
                           }
                        }

                     }

                  }
                  else
                  {
                     logdatastr = errorMessage;
                     // Transaction aborted
                     if (pendingdata.Info.Cmd != UCPROG1CMD.RADIO_OUT)
                     {
                        // Try to close and open port to prevent port/device issues
                        lock (m_CommLock)
                        {
                           if (m_USBComm != null)
                           {
                              m_USBComm.CloseDevice();

                              try
                              {
                                 m_USBComm.OpenDevice();
                              }
                              catch (Exception ex)
                              {
                                 DoLog("Open : Error: <" + ex.Message + ">");
                              }
                           }
                        }
                     }
                     lock (m_CommLock)
                     {
                        // A USER_ABORT already set by Cancel stays as is; any read error is also
                        // reported as USER_ABORT, which makes the retry loop send again.
                        if (pendingdata.Info.CommError == COMMUNICATION_ERROR.NONE)
                        {
                           // Don't override comm error with errors from response
                           pendingdata.Info.CommError = COMMUNICATION_ERROR.USER_ABORT;
                        }
                     }
                  }

                  {
                     if (logdatastr != "")
                     {
                        DoLog("Read : " + logdatastr);
                     }

                     // Ends the read loop after an error or a cancel, or once the required number
                     // of replies has been counted.
                     if (pendingdata.Info.CommError != COMMUNICATION_ERROR.NONE || numberOfReceivedResponses > maxrcvcount)
                     {
                        // transmission complete
                        break;
                     }
                  }
               };
            }
            else
            {
               DoLog("Write: Error: <" + errorMessage + ">");

               // Transaction aborted and no abort button pressed, try to close the port to prevent unsuspected state
               if (pendingdata.Info.Cmd != UCPROG1CMD.RADIO_OUT)
               {
                  lock (m_CommLock)
                  {
                     if (m_USBComm != null)
                     {
                        m_USBComm.CloseDevice();

                        try 
                        {
                           m_USBComm.OpenDevice();
                        }
                        catch(Exception ex) 
                        {
                           DoLog("Open : Error: <" + ex.Message + ">");
                        }
                     }
                  }
               }
            }

         }
      }



      /// <summary>
      /// Enqueue a new transaction request to the currenty pending transaction list
      /// </summary>
      /// <param name="transinfo"></param>
      /// <param name="responsedelegate"></param>
      /// <returns></returns>
      public bool TransactionRequest(UCPROG1TransactionInfo transinfo, DelegateOnTransactionResponse responsedelegate)
      {
         // Returns false and queues nothing while the device is not open; otherwise the delegate
         // is later called once with the result, unless Close drops the request first.
         bool ret = false;

         lock (m_CommLock)
         {
            if (m_USBComm != null)
            {
               m_TransactionCol.Add(new UCPROG1TransactionData(Tracer, transinfo, responsedelegate));
               ret = true;
            }
         }

         return ret;
      }
   }

}
