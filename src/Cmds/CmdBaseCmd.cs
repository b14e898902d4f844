/*
 * Decodes the hex text reply of a UCPROG1 read command into work-dataset variables and a trend
 * entry, and provides a string command that can blank its variable after an error.
 * UCPROG1RDCmd.SetCmdData reads fixed character offsets, two characters per byte, and takes each
 * field only when the reply is long enough, writing 0 otherwise. Each decoded field is also handed
 * to SetTrendData with one shared timestamp, in a fixed order. The analog sensor type given at
 * construction decides whether the bytes from offset 24 feed a scaled output value or two switch
 * values.
 */
using System;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.General;
using CWBaseDefinitions;
using CWGenericBase;
using SELBERO.DTM.UCPROG1;

namespace SELBERO.DTM.Cmds
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class UCPROG1RDCmd : UCPROG1BaseCmd
    {
        /// <summary>
        /// Indexes into VarList that match the order of var_dis followed by the array given to the
        /// base constructor, so DIS is 0 and ANALOGHIGH is 14.
        /// </summary>
        private const int CVARIND_DIS = 0;
        private const int CVARIND_TEM = 1;
        private const int CVARIND_SW1 = 2;
        private const int CVARIND_SW2 = 3;
        private const int CVARIND_ECHO = 4;
        private const int CVARIND_RESULT = 5;
        private const int CVARIND_ECHOERROR = 6;
        private const int CVARIND_HARDWAREERROR = 7;
        private const int CVARIND_SIGNALERROR = 8;
        private const int CVARIND_LOCAL = 9;
        private const int CVARIND_TEACHINPUT = 10;
        private const int CVARIND_TRENDDATA = 11;
        private const int CVARIND_IOUT = 12;
        private const int CVARIND_ANALOGLOW = 13;
        private const int CVARIND_ANALOGHIGH = 14;
        /// <summary>
        /// Looked up once in the constructor; when it is null, every SetTrendData call does
        /// nothing.
        /// </summary>
        private CWGenericDataType m_TrendData;
        /// <summary>
        /// "I" selects the 4-to-20 scaling, "U" the 0-to-10 scaling, and any other value the two
        /// switch bytes; an empty value also suppresses the DAC trend entry.
        /// </summary>
        private string m_AnalogSensorType = "";

        public UCPROG1RDCmd(BaseBo bo, string analogsensor, UCPROG1CMD cmd, int var_dis, int var_tem, int var_sw1, int var_sw2,
            int var_echo, int var_result, int var_noechoerror, int var_hardwareerror, int var_signalerror,
            int var_localcontrol, int var_teachinput, int var_trenddata, int var_iout, int var_analoglow, int var_analoghigh) :
            base(bo, cmd, var_dis, new int[] {var_tem, var_sw1, var_sw2, var_echo, var_result, var_noechoerror, var_hardwareerror,
                                                var_signalerror, var_localcontrol, var_teachinput, var_trenddata, var_iout, var_analoglow, var_analoghigh})
        {
            // The trend variable is resolved here rather than per reply, so every reply writes to
            // the same object.
            m_TrendData = Bo.GetObject(DATASET.DATASET_WORK, var_trenddata);
            m_AnalogSensorType = analogsensor;
        }

        protected override bool Dispose(bool disposing)
        {
            bool toret = base.Dispose(disposing);
            // The reference is dropped only when the base reports that it actually disposed.
            if (toret)
            {
                m_TrendData = null;
            }
            return toret;
        }

        private void SetTrendData(string datestr, string cmd, string data)
        {
            if (m_TrendData != null)
            {
                // Builds one entry as "timestamp: NAME=value", for example "…: TEM=23.5".
                m_TrendData.Value = datestr + ": " + cmd + "=" + data;
            }
        }

        protected override bool SetCmdData(string data)
        {
            bool hasinvalid = false;
            CWGenericDataType bdata = null;
            string invalidvaldata = "";
            bool errorflag = false;
            int rvalue;
            byte rscvalue;
            string displaydata;
            DateTime now = DateTime.Now;
            // Built once, so every trend entry written for this reply carries the same timestamp.
            string nowdatestr = now.ToString("yyyy") + "/" + now.ToString("MM") + "/" + now.ToString("dd") + " " +
                            now.ToString("HH") + ":" + now.ToString("mm") + ":" + now.ToString("ss") + "." + now.ToString("fff");

            // Each field is guarded by the reply length needed to reach its last character; EC is
            // the first byte and needs 2 characters.
            if (data.Length >= 2)
            {
                rvalue = ToolFunctions.HexStringToInt(data.Substring(0, 2));
                displaydata = rvalue.ToString();
            }
            else
            {
                displaydata = "0";
            }
            SetTrendData(nowdatestr, "EC", displaydata);

            if (data.Length >= 4)
            {
                rvalue = ToolFunctions.HexStringToInt(data.Substring(2, 2));
                displaydata = rvalue.ToString();
            }
            else
            {
                displaydata = "0";
            }
            SetTrendData(nowdatestr, "AMP", displaydata);

            if (data.Length >= 8)
            {
                // Multi-byte words arrive low byte first, so the two pairs are swapped before
                // conversion: characters "3412" at offsets 4 to 7 become "1234".
                rvalue = ToolFunctions.HexStringToInt(data.Substring(4 + 2, 2) + data.Substring(4, 2));
                displaydata = rvalue.ToString();
            }
            else
            {
                displaydata = "0";
            }
            SetTrendData(nowdatestr, "RTR", displaydata);

            if (data.Length >= 12)
            {
                rvalue = ToolFunctions.HexStringToInt(data.Substring(8 + 2, 2) + data.Substring(8, 2));
                displaydata = rvalue.ToString();
            }
            else
            {
                displaydata = "0";
            }
            SetTrendData(nowdatestr, "RT", displaydata);

            if (data.Length >= 18)
            {
                rvalue = ToolFunctions.HexStringToInt(data.Substring(12 + 2, 2) + data.Substring(12, 2));
                // The integer word and the fraction byte are joined as text, so word 12 with
                // fraction byte 5 gives "12.5".
                displaydata = rvalue.ToString() + "." + ToolFunctions.HexStringToInt(data.Substring(16, 2)).ToString();
            }
            else
            {
                displaydata = "0";
            }
            SetTrendData(nowdatestr, "ADR", displaydata);

            // VarList[0] is the same slot as CVARIND_DIS.
            bdata = Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[0]);
            if (data.Length >= 24)
            {
                // The AD value is taken as valid only when the EC byte is above zero; otherwise it
                // is zeroed and marked invalid.
                if (ToolFunctions.HexStringToInt(data.Substring(0, 2)) > 0)
                {
                    // Word at offsets 18 to 21 plus fraction byte at 22 to 23; ToUCPROG1Float
                    // reads a one-digit fraction as tenths, so a fraction byte of 5 gives "12.5"
                    // and then 12.50.
                    invalidvaldata = (ToolFunctions.HexStringToInt(data.Substring(20, 2) + data.Substring(18, 2))).ToString() + "." + ToolFunctions.HexStringToInt(data.Substring(22, 2)).ToString();
                    displaydata = invalidvaldata;
                    bdata.Value = UCPROG1ToolFunctions.ToUCPROG1Float(invalidvaldata);
                    bdata.Validity = true;
                }
                else
                {
                    bdata.Value = 0;
                    bdata.Validity = false;
                    displaydata = "0";
                }
            }
            else
            {
                bdata.Value = 0;
                bdata.Validity = false;
                displaydata = "0";
            }
            SetTrendData(nowdatestr, "AD", displaydata);

            bdata = Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_TEM]);
            if (data.Length >= 32)
            {
                rvalue = ToolFunctions.HexStringToInt(data.Substring(30, 2) + data.Substring(28, 2));
                // The raw word is hundredths, so 2350 becomes 23.5; Validity is not touched on
                // this path.
                bdata.Value = rvalue / 100.0f;
                displaydata = UCPROG1ToolFunctions.FloatToUCPROG1String(bdata.Float);
            }
            else
            {
                bdata.Value = 0;
                displaydata = "0";
            }
            SetTrendData(nowdatestr, "TEM", displaydata);

            if (data.Length >= 38)
            {
                // Three status bytes are collected from offsets 32 to 37, and only the second and
                // third are decoded below.
                invalidvaldata = data.Substring(32, 2) + data.Substring(32 + 2, 2) + data.Substring(32 + 2 + 2, 2);
                rscvalue = (byte)ToolFunctions.HexStringToInt(invalidvaldata.Substring(2, 2));
                // ECHO is inverted: it is 1 when bit 0 of the second status byte is clear.
                rvalue = ToolFunctions.GetBit(rscvalue, 0) == 0 ? 1 : 0;
                Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_ECHO]).Value = rvalue;
                Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_RESULT]).Value = (int)ToolFunctions.GetBit(rscvalue, 1);
                rscvalue = (byte)ToolFunctions.HexStringToInt(invalidvaldata.Substring(4, 2));
                rvalue = ToolFunctions.GetBit(rscvalue, 5);
                Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_ECHOERROR]).Value = rvalue;
                // Bits 5, 7 and 6 of the third status byte each set the error flag that becomes
                // the ERR trend entry.
                if (rvalue != 0)
                {
                    errorflag = true;
                }
                rvalue = ToolFunctions.GetBit(rscvalue, 7);
                Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_HARDWAREERROR]).Value = rvalue;
                if (rvalue != 0)
                {
                    errorflag = true;
                }
                rvalue = ToolFunctions.GetBit(rscvalue, 6);
                Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_SIGNALERROR]).Value = rvalue;
                if (rvalue != 0)
                {
                    errorflag = true;
                }
                // The bit range is shifted by one, so a field value of 0 is stored as 1.
                Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_TEACHINPUT]).Value = ToolFunctions.GetBitRange(rscvalue, 3, 4) + 1;
                // LOCAL combines bit 0 of the third byte as the high bit and bit 7 of the second
                // byte as the low bit, then adds one; both set gives 2 + 1 + 1 = 4, and both clear
                // gives 1.
                rvalue = ToolFunctions.GetBit(rscvalue, 0) * 2;
                rscvalue = (byte)ToolFunctions.HexStringToInt(invalidvaldata.Substring(2, 2));
                rvalue += ToolFunctions.GetBit(rscvalue, 7);
                Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_LOCAL]).Value = rvalue + 1;
            }
            else
            {
                // With a short reply, all status variables are written as 0, and ERR is logged as
                // "0".
                Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_ECHO]).Value = 0;
                Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_RESULT]).Value = 0;
                Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_ECHOERROR]).Value = 0;
                Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_HARDWAREERROR]).Value = 0;
                Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_SIGNALERROR]).Value = 0;
                Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_LOCAL]).Value = 0;
                Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_TEACHINPUT]).Value = 0;
            }
            SetTrendData(nowdatestr, "ERR", errorflag ? "1" : "0");

            if (data.Length >= 28 && m_AnalogSensorType != "")
            {
                // The DAC word sits low byte first at offsets 24 to 27, the same characters the
                // switch branch reads as SS1 and SS2.
                rvalue = ToolFunctions.HexStringToInt(data.Substring(28 - 4 + 2, 2) + data.Substring(28 - 4, 2));
                SetTrendData(nowdatestr, "DAC", rvalue.ToString());
            }
            if (m_AnalogSensorType == "I")
            {
                bdata = Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_IOUT]);
                if (data.Length >= 28)
                {
                    var zeromagvalue = Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_ANALOGLOW]).Int;
                    var magvalue = Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_ANALOGHIGH]).Int;
                    var curvalue = 0f;
                    // A zero span between the low and high calibration values would divide by
                    // zero, so that case stores the bottom of the range, 4.
                    if ((magvalue - zeromagvalue) != 0)
                    {
                        rvalue = ToolFunctions.HexStringToInt(data.Substring(28 - 4 + 2, 2) + data.Substring(28 - 4, 2));
                        // Linear mapping from the low..high span onto 4..20: low 0, high 1000 and
                        // raw 500 give 0.5 * 16 + 4 = 12.
                        curvalue = (float)(rvalue - zeromagvalue) / (float)(magvalue - zeromagvalue) * 16f + 4;
                    }
                    else
                    {
                        curvalue = 4;
                    }
                    bdata.Value = curvalue;
                }
                else
                {
                    bdata.Value = 0;
                }
                SetTrendData(nowdatestr, "IOUT", UCPROG1ToolFunctions.FloatToUCPROG1String(bdata.Float));
            }
            else if (m_AnalogSensorType == "U")
            {
                bdata = Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_IOUT]);
                if (data.Length >= 28)
                {
                    // Zero is fixed as the low point here, so only the high calibration value sets
                    // the scale.
                    int zeromagvalue = 0;
                    var magvalue = Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_ANALOGHIGH]).Int;
                    float curvalue = 0;
                    if ((magvalue - zeromagvalue) != 0)
                    {
                        rvalue = ToolFunctions.HexStringToInt(data.Substring(28 - 4 + 2, 2) + data.Substring(28 - 4, 2));
                        // Raw value over high value, scaled to 10: raw 250 with high 1000 gives
                        // 2.5.
                        curvalue = (float)(rvalue - zeromagvalue) / (float)(magvalue - zeromagvalue) * 10.0f;
                    }
                    else
                    {
                        curvalue = 0.0f;
                    }
                    bdata.Value = curvalue;
                }
                else
                {
                    bdata.Value = 0;
                }
                SetTrendData(nowdatestr, "UOUT", UCPROG1ToolFunctions.FloatToUCPROG1String(bdata.Float));
            }
            else
            {
                // Without an analog sensor type, the bytes at offsets 24 and 26 are stored as two
                // separate switch values.
                bdata = Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_SW1]);
                if (data.Length >= (24 + 2))
                {
                    bdata.Value = ToolFunctions.HexStringToInt(data.Substring(24, 2));
                }
                else
                {
                    bdata.Value = 0;
                }
                SetTrendData(nowdatestr, "SS1", bdata.String);
                bdata = Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[CVARIND_SW2]);
                if (data.Length >= (26 + 2))
                {
                    bdata.Value = ToolFunctions.HexStringToInt(data.Substring(26, 2));
                }
                else
                {
                    bdata.Value = 0;
                }
                SetTrendData(nowdatestr, "SS2", bdata.String);
            }
            return hasinvalid;
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class UCPROG1StringCmd : UCPROG1BaseCmd
    {
        /// <summary>
        /// Read by SetCmdDataError; false by default, so errors leave the variable unchanged.
        /// </summary>
        private bool m_ResetOnError;

        public UCPROG1StringCmd(BaseBo bo, UCPROG1CMD cmd, int var) :
            base(bo, cmd, var, null)
        {
        }

        public bool ResetOnError
        {
            get { return m_ResetOnError; }
            set { m_ResetOnError = value; }
        }

        /// <summary>
        /// When ResetOnError is set, the bound variable is blanked after an error, and true is
        /// returned only when that variable was found and cleared.
        /// </summary>
        protected override bool SetCmdDataError()
        {
            bool toret = false;
            if (m_ResetOnError)
            {
                CWGenericDataType bdata = Bo.GetObject(DATASET.DATASET_WORK, (int)VarList[0]);
                if (bdata != null)
                {
                    bdata.Value = "";
                    toret = true;
                }
            }
            return toret;
        }
    }
}
