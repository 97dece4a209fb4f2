/*
 * Builds fixed 128-byte command frames, one public method per command. Each builder leaves its
 * frame in one shared list, which callers read through BufferOut. Every frame starts with a length
 * byte, an order byte and a sub-order byte. TMS frames then carry a sensor scaling pair, a 32-bit
 * command word packed with BitVector32 and the command's own 4-byte values, and every frame ends
 * in zero padding up to 128 bytes. Double parameters pass through the Convert helpers into rounded
 * integers before BitConverter writes them. Each builder call overwrites the previous frame, and
 * the builders also set OrderTMS and raise the ImmediateAnswer or TestStart flag.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Collections.Generic;

namespace RalneLio
{
  /// <summary>
  /// Holds one frame at a time in bufferOut, so concurrent builder calls on one instance would
  /// interleave writes into the same List, which is not thread-safe.
  /// </summary>
  public class SendCommand
  {
    /// <summary>
    /// Every frame is padded to exactly this size, and IsReady compares against it. A frame whose
    /// content went past it would make the padding array size negative, and array creation would
    /// throw OverflowException.
    /// </summary>
    private const int BUFFERMAX = 128;
    /// <summary>
    /// Written as byte 1 of every frame: ATMELPC by InitHost and ResetTMS, TMS by every other
    /// builder. No builder here writes NONE or ATMELTMS.
    /// </summary>
    private enum OrderCode : byte
    {
      NONE = 0,
      //for ATMEL PC
      ATMELPC = 250,
      //for ATMEL TMS
      ATMELTMS = 251,
      //for TMS
      TMS = 1,
    }
    /// <summary>
    /// Byte 2 of the ATMELPC frames built by InitHost and ResetTMS.
    /// </summary>
    private enum SubOrderATMELPC : byte
    {
      //for ATMEL PC
      INITCOM = 1,
      RESETTMS = 4,
    }
    /// <summary>
    /// Each TMS frame carries this value twice: as byte 2, and through bfOrder in the top four bits
    /// of the command word, so a value stored there must fit in 0..15. NONE (127) is only the
    /// initial value of OrderTMS.
    /// </summary>
    public enum SubOrderTMS: int
    {
      NONE = 127,
      SETL0 = 1, //Set Lo for test in quasi-static stress mode
      NORMALMODE = 2, //Start test in quasi-static stress mode
      CYCLICMODE = 3,
      /// <summary>
      /// Shares value 3 with CYCLICMODE, so a SubOrderTMS holding 3 cannot tell the two apart.
      /// </summary>
      LASTTESTMODE = 3, //Start last test in memory in quasi-static stress mode
      STOP = 4,
      GETSTATE = 5,
      HOLDOFF = 6,
      TIMEOUTOFF = 7,
      GETFBRIDGE = 10,
      SETMANUALV = 13,
      GETMANUALV = 9,
      SETCOEFF = 14,
      GETCOEFF = 15,
      CALIBMODE = 11,
      MEASUREMODE = 12
    }
    /// <summary>
    /// Byte 0 of each frame is the count of meaningful bytes that follow it: 2 here covers only the
    /// order and sub-order bytes.
    /// </summary>
    private enum SubOrderATMELPCN : byte
    {
      //for ATMEL PC
      INITCOM_N = 2,
      RESETTMS_N = 2,
    }
    /// <summary>
    /// Each count is 2 for order and sub-order, plus 12 for force factor, offset and command word,
    /// plus 4 per extra value. For example GETSTATE_N = 14, SETMANUALV_N = 14 + 2*4 = 22 and
    /// SETCOEFF_N = 14 + 8*4 = 46. A value added to a builder needs its count raised here to match.
    /// </summary>
    private enum SubOrderTMSN : byte
    {
      SETL0_N = 30,
      NORMALMODE_N = 58,
      CYCLICMODE_N = 102,
      GETSTATE_N = 14,
      GETFBRIDGE_N = 14,
      HOLDOFF_N = 14,
      TIMEOUTOFF_N = 14,
      STOP_N = 14,
      GETMANUALV_N = 14,
      SETMANUALV_N = 22,
      GETCOEFF_N = 18,
      SETCOEFF_N = 46,
      CALIBMODE_N = 14,
      MEASUREMODE_N = 14
    }

    /// <summary>
    /// The sensor whose scaling every TMS builder looks up at build time; it is NONE after the
    /// parameterless constructor.
    /// </summary>
    private CommandDef.ForceSensor forcesensor;
    //////////////////////////////////////
    // For NORMALMODE , CYCLICMODE, GETSTATE (bits de la cadena de datos)
    BitVector32.Section bfEmpty;                                  //14 bits

    /// <summary>
    /// Bits 14 to 27 of the command word, one flag each in declaration order: bfForceStrain is bit
    /// 14, bfIsCyclic 15, and so on up to bfDirection at 27. No builder sets the low 14 bits
    /// (bfEmpty) or the two dummies, so they stay 0.
    /// </summary>
    BitVector32.Section bfForceStrain;
    BitVector32.Section bfIsCyclic;                        //esta
    BitVector32.Section bfDummy1;
    BitVector32.Section bfIsActiveEndStrainMain;           //esta
    BitVector32.Section bfIsActiveTimeoutPreLoad;
    BitVector32.Section bfDummy2;
    BitVector32.Section bfEndReturn;                       //esta
    BitVector32.Section bfIsActiveMainTimeout;             //esta
    BitVector32.Section bfIsActiveEndStrainPreLoad;
    BitVector32.Section bfIsActiveEndFmax;                 //esta
    BitVector32.Section bfThreshold;                       //esta
    BitVector32.Section bfIsActiveEndBreak;                //esta
    BitVector32.Section bfIsActivePreLoad;                 //esta
    BitVector32.Section bfDirection;                             //1 bit
    /// <summary>
    /// Bits 28 to 31. GETSTATE (5) alone gives Data = 5 &lt;&lt; 28 = 0x50000000. Orders of 8 and
    /// above set bit 31, so Data goes negative as an int, and BitConverter still writes the same
    /// four bytes.
    /// </summary>
    BitVector32.Section bfOrder;                                  //4 bits
    /////////////////////////////////////

    private bool immediateAnswer = false;
    /// <summary>
    /// testStart is raised by TestSetL0, Test, TestCyclic, Calibration and MeasureForce, and
    /// immediateAnswer above by GetState, GetForceSensor, GetManualV and GetCoeff. No method in
    /// this class lowers either one.
    /// </summary>
    private bool testStart = false;
    /// <summary>
    /// Starts unsignaled, so a first WaitOne blocks until someone calls Set. It is exposed through
    /// SynchroImmediateAnswer, and this class itself neither sets nor waits on it.
    /// </summary>
    private System.Threading.AutoResetEvent synchroImmediateAnswer = new System.Threading.AutoResetEvent(false);
    /// <summary>
    /// Remains NONE until the first TMS builder runs; InitHost and ResetTMS leave it unchanged.
    /// </summary>
    private SubOrderTMS orderTMS = SubOrderTMS.NONE;
    /// <summary>
    /// The frame under construction; every builder begins with Clear, so only the latest frame
    /// survives.
    /// </summary>
    private List<byte> bufferOut = new List<byte>();

    //////////////////////////////
    //////////////////////////////

    public SendCommand()
    {
      // TMS builders still pass NONE to the CommandDef scaling lookups until the ForceSensor
      // property is set.
      forcesensor = CommandDef.ForceSensor.NONE;

      // Must run before any builder: a default Section has a zero mask, so writes through it would
      // silently change nothing.
      InitBitFieldTMS();
      bufferOut.Clear();
    }
    public SendCommand(CommandDef.ForceSensor fs)
    {
      forcesensor = fs;

      InitBitFieldTMS();
      bufferOut.Clear();
    }

    /// <summary>
    /// Each CreateSection after the first starts right above the previous section. The order of
    /// these lines is therefore the bit layout, and inserting or reordering one shifts every later
    /// flag.
    /// </summary>
    private void InitBitFieldTMS()
    {
      BitVector32.Section last;

      // Mask 0x3FFF needs 14 bits, so this section takes bits 0 to 13.
      bfEmpty = last = BitVector32.CreateSection(0x3FFF); //14 bits reserved
      bfForceStrain = last = BitVector32.CreateSection(0x01, last);
      bfIsCyclic = last = BitVector32.CreateSection(0x01, last);
      bfDummy1 = last = BitVector32.CreateSection(1, last);
      bfIsActiveEndStrainMain = last = BitVector32.CreateSection(0x01, last);
      bfIsActiveTimeoutPreLoad = last = BitVector32.CreateSection(0x01, last);
      bfDummy2 = last = BitVector32.CreateSection(1, last);
      bfEndReturn = last = BitVector32.CreateSection(0x01, last);
      bfIsActiveMainTimeout = last = BitVector32.CreateSection(0x01, last);
      bfIsActiveEndStrainPreLoad = last = BitVector32.CreateSection(0x01, last);
      bfIsActiveEndFmax = last = BitVector32.CreateSection(0x01, last);
      bfThreshold = last = BitVector32.CreateSection(0x01, last);
      bfIsActiveEndBreak = last = BitVector32.CreateSection(0x01, last);
      bfIsActivePreLoad = last = BitVector32.CreateSection(0x01, last);
      bfDirection = last = BitVector32.CreateSection(0x01, last);
      // Chained from bfDirection by name, which equals last at this point, so the 4-bit order
      // lands at bits 28 to 31 and fills the word.
      bfOrder = last = BitVector32.CreateSection(0x0F, bfDirection); //4 bits of order

    }
    ///////////////////////////////////////
    private int ConvertVToTMS(double v)
    {
      // Scales v by 60000 over VMAXBAR, then by VMAX/(VMAX - VMIN), then by the binary span
      // VMAXBIN - VMINBIN; nothing is added back, so 0 maps to 0. The +0.5 followed by a
      // truncating cast rounds positive halves up (12.5 gives 13) but moves negatives toward zero
      // (-2.7 + 0.5 = -2.2 gives -2).
      double d = v * 60.0 * 1000.0 / CommandDef.VMAXBAR;
      d = d * CommandDef.VMAX;
      d = d / (CommandDef.VMAX - CommandDef.VMIN);
      d = d * (CommandDef.VMAXBIN - CommandDef.VMINBIN);
      return (int)(d + 0.5);
    }
    private int ConvertMToTMS(double m)
    {
      // Linear map from the MMIN..MMAX span onto the binary span, without subtracting MMIN,
      // rounded the same way as ConvertVToTMS. TestSetL0 passes a fixed 1.5, and the test builders
      // pass the sensor torque.
      double d = m;
      d = d / (CommandDef.MMAX - CommandDef.MMIN);
      d = d * (CommandDef.MMAXBIN - CommandDef.MMINBIN);
      return (int)(d + 0.5);
    }
    private int ConvertdLToTMS(double dl)
    {
      // dl times 1000 times VMAX, over VMAXBAR, times IMP, then rounded. It encodes L0, preload
      // and end strain, and the cyclic strain levels.
      double d = dl * 1000.0 * CommandDef.VMAX;
      d = d / CommandDef.VMAXBAR;
      d = d * CommandDef.IMP;
      return (int)(d + 0.5);
    }
    private int ConvertTToTMS(double t)
    {
      // Duration scaled by FAQUS and rounded; 0 encodes as 0.
      double d = t * CommandDef.FAQUS;
      return (int)(d + 0.5);
    }
    private int ConvertFToTMS(double f, CommandDef.ForceSensor fs)
    {

      // Force times the precision factor CommandDef gives for fs, rounded. Every caller here
      // passes the current ForceSensor.
      return (int)(CommandDef.GetForce_Prec(fs) * f + 0.5);
    }
    ///////////////////////////////////////

    public void InitHost()
    {
      // ATMELPC frames carry only the length, order and sub-order bytes before padding, with no
      // scaling pair or command word, and they leave OrderTMS and both flags unchanged.
      bufferOut.Clear();
      bufferOut.Add((byte)SubOrderATMELPCN.INITCOM_N);
      bufferOut.Add((byte)OrderCode.ATMELPC);
      bufferOut.Add((byte)SubOrderATMELPC.INITCOM);
      // Tam total 128
      bufferOut.AddRange(new byte[BUFFERMAX - bufferOut.Count]);
    }
    /// <summary>
    /// Same layout as InitHost; only the sub-order byte differs.
    /// </summary>
    public void ResetTMS()
    {
      bufferOut.Clear();
      bufferOut.Add((byte)SubOrderATMELPCN.RESETTMS_N);
      bufferOut.Add((byte)OrderCode.ATMELPC);
      bufferOut.Add((byte)SubOrderATMELPC.RESETTMS);
      // Tam total 128
      bufferOut.AddRange(new byte[BUFFERMAX - bufferOut.Count]);
    }
    /// <summary>
    /// After the header, the frame holds force factor, force offset and command word, then speed, a
    /// fixed 1.5 magnitude, L0 and threshold force, each four bytes, for 30 counted bytes.
    /// </summary>
    public void TestSetL0(TestParams testParam)
    {
      bufferOut.Clear();
      bufferOut.Add((byte)SubOrderTMSN.SETL0_N);
      bufferOut.Add((byte)OrderCode.TMS);
      bufferOut.Add((byte)SubOrderTMS.SETL0);

      OrderTMS = SubOrderTMS.SETL0;

      // The scaling pair is read from ForceSensor at build time, so changing the sensor later does
      // not alter a frame already built.
      uint uiforcefactor = CommandDef.GetForce_A_TMS(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(uiforcefactor));

      int iforceoffset = CommandDef.GetForce_B(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforceoffset));

      BitVector32 bv = new BitVector32(0);
      // Only the threshold, direction and order bits are set. Down writes 0 to bfDirection, and
      // any other direction writes 1.
      bv[bfThreshold] = 1;
      bv[bfDirection] = testParam.DirectionOfMove == Direction.Down ? 0 : 1;
      bv[bfOrder] = (int)SubOrderTMS.SETL0;      //order
      ///////////////////////////////////////////////////////////////////////
      bufferOut.AddRange(BitConverter.GetBytes(bv.Data)); //command word

      int ivmax = ConvertVToTMS(testParam.TestGeneralParam.V.SIValue);
      bufferOut.AddRange(BitConverter.GetBytes(ivmax)); //Rate for 5 mm of strain

      // A fixed input, not taken from testParam.
      int imax = ConvertMToTMS(1.5); //int -> 1.5 mm fcc
      bufferOut.AddRange(BitConverter.GetBytes(imax));

      int il0toset = ConvertdLToTMS(testParam.ToolParam.L0.SIValue);
      bufferOut.AddRange(BitConverter.GetBytes(il0toset));

      int iforcethrs = ConvertFToTMS(testParam.TestGeneralParam.Threshold.SIValue, ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforcethrs));

      // Tam total 128
      bufferOut.AddRange(new byte[BUFFERMAX - bufferOut.Count]);

      testStart = true;
    }
    /// <summary>
    /// The NORMALMODE frame has 58 counted bytes: 2 header bytes, 12 for factor, offset and command
    /// word, then eleven 4-byte values. The order of the AddRange calls below is the frame layout,
    /// so moving one shifts every later field.
    /// </summary>
    public void Test(TestParams testParam)
    {
      bufferOut.Clear();
      bufferOut.Add((byte)SubOrderTMSN.NORMALMODE_N);
      bufferOut.Add((byte)OrderCode.TMS);
      bufferOut.Add((byte)SubOrderTMS.NORMALMODE);

      uint uiforcefactor = CommandDef.GetForce_A_TMS(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(uiforcefactor));

      int iforceoffset = CommandDef.GetForce_B(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforceoffset));

      OrderTMS = SubOrderTMS.NORMALMODE;

      // Most flags mirror the IsActive switches of the parameters. bfIsActiveEndFmax is 1 whatever
      // Fmax.IsActive says; that switch only chooses the value written further down.
      BitVector32 bv = new BitVector32(0);
      bv[bfOrder] = (int)SubOrderTMS.NORMALMODE;      //order
      bv[bfThreshold] = 1;
      // Down writes 0, and any other direction writes 1.
      bv[bfDirection] = testParam.DirectionOfMove == Direction.Down ? 0 : 1;
      bv[bfIsActiveEndStrainMain] = testParam.EndConditionTestParam.Emax.IsActive ? 1 : 0;
      bv[bfIsActiveTimeoutPreLoad] = testParam.PreLoadParam.T.IsActive ? 1 : 0;
      bv[bfIsActivePreLoad] = testParam.TypeTestParam.IsPreLoadActivate ? 1 : 0;
      bv[bfEndReturn] = testParam.EndConditionTestParam.ReturnPos ? 1 : 0;
      bv[bfIsActiveMainTimeout] = testParam.EndConditionTestParam.Timeout.IsActive ? 1 : 0;
      bv[bfIsActiveEndStrainPreLoad] = testParam.PreLoadParam.E.IsActive ? 1 : 0;
      bv[bfIsActiveEndFmax] = 1;  //MaxForce is always active
      bv[bfIsActiveEndBreak] = testParam.EndConditionTestParam.Fbreak.IsActive ? 1 : 0;
      ///////////////////////////////////////////////////////////
      //////////////////////////////////////////
      bufferOut.AddRange(BitConverter.GetBytes(bv.Data)); //command word

      int ivmax = ConvertVToTMS(testParam.TestGeneralParam.V.SIValue);
      bufferOut.AddRange(BitConverter.GetBytes(ivmax)); //Rate for 5 mm of strain

      int iforcethrs = ConvertFToTMS(testParam.TestGeneralParam.Threshold.SIValue, ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforcethrs));

      //****** PreLoad *******
      int itpreload = ConvertTToTMS(testParam.PreLoadParam.T.SIValue);
      // The preload values are written even when preload is off; only the bfIsActivePreLoad bit
      // marks them as used.
      bufferOut.AddRange(BitConverter.GetBytes(itpreload));

      int iforcepreload = ConvertFToTMS(testParam.PreLoadParam.F.SIValue, ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforcepreload));

      int ivpreload = ConvertVToTMS(testParam.PreLoadParam.V.SIValue);
      bufferOut.AddRange(BitConverter.GetBytes(ivpreload)); //Load Rate

      int iestrainpreload = ConvertdLToTMS(testParam.PreLoadParam.E.SIValue);
      bufferOut.AddRange(BitConverter.GetBytes(iestrainpreload)); // Load enforcement
      //*********************

      int iforcebreak = ConvertFToTMS(testParam.EndConditionTestParam.Fbreak.SIValue, ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforcebreak)); //Break force

      int iforcemax;
      // With Fmax inactive, the maximum is taken for testParam.ForceSensor, while the precision
      // applied to it comes from this instance's ForceSensor.
      if (testParam.EndConditionTestParam.Fmax.IsActive)
        iforcemax = ConvertFToTMS(testParam.EndConditionTestParam.Fmax.SIValue, ForceSensor);
      else
        iforcemax = ConvertFToTMS(CommandDef.GetForce_Max(testParam.ForceSensor), ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforcemax)); // Maximum Force active : 

      int itimeout = ConvertTToTMS(testParam.EndConditionTestParam.Timeout.SIValue);
      bufferOut.AddRange(BitConverter.GetBytes(itimeout)); //Test Time

      int iestrain = ConvertdLToTMS(testParam.EndConditionTestParam.Emax.SIValue);
      bufferOut.AddRange(BitConverter.GetBytes(iestrain)); //Strain test

      // Torque is not a test parameter: CommandDef supplies it per sensor, and ConvertMToTMS
      // encodes it.
      int itorque = ConvertMToTMS(CommandDef.GetForce_Torque(ForceSensor));
      bufferOut.AddRange(BitConverter.GetBytes(itorque)); //torque
      
      //////////////////////////////////////
      //Tam total 128
      bufferOut.AddRange(new byte[BUFFERMAX - bufferOut.Count]);

      testStart = true;
    }
    public void TestCyclic(TestParams testParam)
    {
      // 102 counted bytes: the same header, scaling pair, command word and eleven values as Test,
      // followed by cycle count, load and unload levels and times, load and unload rates, and four
      // PID settings.
      bufferOut.Clear();
      bufferOut.Add((byte)SubOrderTMSN.CYCLICMODE_N);
      bufferOut.Add((byte)OrderCode.TMS);
      bufferOut.Add((byte)SubOrderTMS.CYCLICMODE);

      uint uiforcefactor = CommandDef.GetForce_A_TMS(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(uiforcefactor));

      int iforceoffset = CommandDef.GetForce_B(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforceoffset));

      OrderTMS = SubOrderTMS.CYCLICMODE;

      BitVector32 bv = new BitVector32(0);
      bv[bfOrder] = (int)SubOrderTMS.CYCLICMODE;      //order
      // 1 for force-controlled cycles and 0 otherwise. The same TypeLoad test picks the encoding
      // of each level and rate below.
      bv[bfForceStrain] = testParam.TestCyclicParam.TypeLoad == Loads.Force ? 1 : 0;
      bv[bfIsCyclic] = 1;
      bv[bfThreshold] = 1;
      // In this mode Down writes 1, and any other direction writes 0.
      bv[bfDirection] = testParam.DirectionOfMove == Direction.Down ? 1 : 0;
      bv[bfIsActiveEndStrainMain] = testParam.EndConditionTestParam.Emax.IsActive ? 1 : 0;
      bv[bfIsActiveTimeoutPreLoad] = testParam.PreLoadParam.T.IsActive ? 1 : 0;
      bv[bfIsActivePreLoad] = testParam.TypeTestParam.IsPreLoadActivate ? 1 : 0;
      bv[bfEndReturn] = testParam.EndConditionTestParam.ReturnPos ? 1 : 0;
      bv[bfIsActiveMainTimeout] = testParam.EndConditionTestParam.Timeout.IsActive ? 1 : 0;
      bv[bfIsActiveEndStrainPreLoad] = testParam.PreLoadParam.E.IsActive ? 1 : 0;
      bv[bfIsActiveEndFmax] = 1; //MaxForce is always active
      bv[bfIsActiveEndBreak] = testParam.EndConditionTestParam.Fbreak.IsActive ? 1 : 0;
      ///////////////////////////////////////////////////////////////////////
      bufferOut.AddRange(BitConverter.GetBytes(bv.Data)); //command word

      // The speed slot holds 0 so that the following values stay at the same positions as in Test.
      int ivmax = 0;
      bufferOut.AddRange(BitConverter.GetBytes(ivmax)); //6 Rate for 5 mm of strain
      
      // Threshold comes from TestCyclicParam, not from TestGeneralParam as in Test.
      int iforcethrs = ConvertFToTMS(testParam.TestCyclicParam.Threshold.SIValue, ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforcethrs)); // 7 Threshold force

      //****** PreLoad *******
      int itpreload = ConvertTToTMS(testParam.PreLoadParam.T.SIValue);
      bufferOut.AddRange(BitConverter.GetBytes(itpreload));

      int iforcepreload = ConvertFToTMS(testParam.PreLoadParam.F.SIValue, ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforcepreload));

      int ivpreload = ConvertVToTMS(testParam.PreLoadParam.V.SIValue);
      bufferOut.AddRange(BitConverter.GetBytes(ivpreload)); //Load Rate

      int iestrainpreload = ConvertdLToTMS(testParam.PreLoadParam.E.SIValue);
      bufferOut.AddRange(BitConverter.GetBytes(iestrainpreload)); // Load enforcement
      //*********************

      int iforcebreak = ConvertFToTMS(testParam.EndConditionTestParam.Fbreak.SIValue, ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforcebreak));

      int iforcemax;
      if (testParam.EndConditionTestParam.Fmax.IsActive)
        iforcemax = ConvertFToTMS(testParam.EndConditionTestParam.Fmax.SIValue, ForceSensor);
      else
        iforcemax = ConvertFToTMS(CommandDef.GetForce_Max(testParam.ForceSensor), ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforcemax)); // Maximum Force active

      int itimeout = ConvertTToTMS(testParam.EndConditionTestParam.Timeout.SIValue);
      bufferOut.AddRange(BitConverter.GetBytes(itimeout));

      int iestrain = ConvertdLToTMS(testParam.EndConditionTestParam.Emax.SIValue);
      bufferOut.AddRange(BitConverter.GetBytes(iestrain)); //Strain test

      int itorque = ConvertMToTMS(CommandDef.GetForce_Torque(ForceSensor));
      bufferOut.AddRange(BitConverter.GetBytes(itorque));

      // Copied as is, with no conversion.
      int incycles = testParam.TestCyclicParam.NCycles;
      bufferOut.AddRange(BitConverter.GetBytes(incycles));

      uint uiload;
      // Force levels become sensor counts and then pass through CommandDef.IEEE2TMS. Strain levels
      // are cast from int to uint, which in the default unchecked context keeps the bit pattern,
      // so -1 becomes 0xFFFFFFFF.
      if (testParam.TestCyclicParam.TypeLoad == Loads.Force)
      {
        uiload = CommandDef.IEEE2TMS(ConvertFToTMS(testParam.TestCyclicParam.Load.SIValue, ForceSensor));
      }
      else
      {
        uiload = (uint)ConvertdLToTMS(testParam.TestCyclicParam.Load.SIValue);
      }
      bufferOut.AddRange(BitConverter.GetBytes(uiload));

      uint uiremove;
      if (testParam.TestCyclicParam.TypeLoad == Loads.Force)
      {
        uiremove = CommandDef.IEEE2TMS(ConvertFToTMS(testParam.TestCyclicParam.Remove.SIValue, ForceSensor));
      }
      else
      {
        uiremove = (uint)ConvertdLToTMS(testParam.TestCyclicParam.Remove.SIValue);
      }
      bufferOut.AddRange(BitConverter.GetBytes(uiremove));

      int itload = ConvertTToTMS(testParam.TestCyclicParam.Tload.SIValue);
      bufferOut.AddRange(BitConverter.GetBytes(itload));

      int itremove = ConvertTToTMS(testParam.TestCyclicParam.Tremove.SIValue);
      bufferOut.AddRange(BitConverter.GetBytes(itremove));

      uint uvload;
      if (testParam.TestCyclicParam.TypeLoad == Loads.Force)
      {
        // In the force path the rate is converted to counts and divided by FAQUS before IEEE2TMS;
        // the strain path uses ConvertVToTMS directly.
        uvload = CommandDef.IEEE2TMS((float)(ConvertFToTMS(testParam.TestCyclicParam.Vload.SIValue, ForceSensor) / CommandDef.FAQUS));
      }
      else
      {
        uvload = (uint)ConvertVToTMS(testParam.TestCyclicParam.Vload.SIValue);
      }
      bufferOut.AddRange(BitConverter.GetBytes(uvload));

      uint uvremove;
      if (testParam.TestCyclicParam.TypeLoad == Loads.Force)
      {
        // Only the force path negates the unload rate before conversion; the strain path below
        // uses it unchanged.
        uvremove = CommandDef.IEEE2TMS((float)(ConvertFToTMS(-testParam.TestCyclicParam.Vremove.SIValue, ForceSensor) / CommandDef.FAQUS));
      }
      else
      {
        uvremove = (uint)ConvertVToTMS(testParam.TestCyclicParam.Vremove.SIValue);
      }
      bufferOut.AddRange(BitConverter.GetBytes(uvremove));

      // The PID settings come from CommandDef constants, not from testParam.
      uint ptep = CommandDef.IEEE2TMS((float)CommandDef.PID_P);
      bufferOut.AddRange(BitConverter.GetBytes(ptep));

      uint ipte = CommandDef.IEEE2TMS((float)CommandDef.PID_P_I);
      bufferOut.AddRange(BitConverter.GetBytes(ipte));

      // The GetBytes overload is chosen by the declared type of PID_N_I, so its width follows that
      // type and counts toward the 102 bytes.
      bufferOut.AddRange(BitConverter.GetBytes(CommandDef.PID_N_I));

      uint plimi = CommandDef.IEEE2TMS(CommandDef.PID_LIM_I);
      bufferOut.AddRange(BitConverter.GetBytes(plimi));

      //Tam total 128
      bufferOut.AddRange(new byte[BUFFERMAX - bufferOut.Count]);

      testStart = true;
    }
    /// <summary>
    /// The smallest TMS frame: header, scaling pair and a command word carrying only the order
    /// bits, for 14 counted bytes.
    /// </summary>
    public void GetState()
    {
      bufferOut.Clear();
      bufferOut.Add((byte)SubOrderTMSN.GETSTATE_N);
      bufferOut.Add((byte)OrderCode.TMS);
      bufferOut.Add((byte)SubOrderTMS.GETSTATE);

      OrderTMS = SubOrderTMS.GETSTATE;

      uint uiforcefactor = CommandDef.GetForce_A_TMS(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(uiforcefactor));

      int iforceoffset = CommandDef.GetForce_B(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforceoffset));

      BitVector32 bv = new BitVector32(0);
      bv[bfOrder] = (int)SubOrderTMS.GETSTATE;
      bufferOut.AddRange(BitConverter.GetBytes(bv.Data));

      // Tam total 128
      bufferOut.AddRange(new byte[BUFFERMAX - bufferOut.Count]);

      immediateAnswer = true;
    }
    /// <summary>
    /// Same 14-byte shape as GetState, but it sets neither flag.
    /// </summary>
    public void HoldOFF()
    {
      bufferOut.Clear();
      bufferOut.Add((byte)SubOrderTMSN.HOLDOFF_N);
      bufferOut.Add((byte)OrderCode.TMS);
      bufferOut.Add((byte)SubOrderTMS.HOLDOFF);

      uint uiforcefactor = CommandDef.GetForce_A_TMS(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(uiforcefactor));

      int iforceoffset = CommandDef.GetForce_B(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforceoffset));

      OrderTMS = SubOrderTMS.HOLDOFF;

      BitVector32 bv = new BitVector32(0);
      bv[bfOrder] = (int)SubOrderTMS.HOLDOFF;
      bufferOut.AddRange(BitConverter.GetBytes(bv.Data));

      // Tam total 128
      bufferOut.AddRange(new byte[BUFFERMAX - bufferOut.Count]);
    }
    public void TimeoutOFF(bool cont)
    {
      bufferOut.Clear();
      bufferOut.Add((byte)SubOrderTMSN.TIMEOUTOFF_N);
      bufferOut.Add((byte)OrderCode.TMS);
      bufferOut.Add((byte)SubOrderTMS.TIMEOUTOFF);

      uint uiforcefactor = CommandDef.GetForce_A_TMS(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(uiforcefactor));

      int iforceoffset = CommandDef.GetForce_B(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforceoffset));

      OrderTMS = SubOrderTMS.TIMEOUTOFF;

      BitVector32 bv = new BitVector32(0);
      // With cont false the command word carries order 0, while byte 2 and OrderTMS still say
      // TIMEOUTOFF, so only the command word differs between the two calls.
      if (cont)
        bv[bfOrder] = (int)SubOrderTMS.TIMEOUTOFF;
      else
        bv[bfOrder] = 0;
      bufferOut.AddRange(BitConverter.GetBytes(bv.Data));

      // Tam total 128
      bufferOut.AddRange(new byte[BUFFERMAX - bufferOut.Count]);
    }
    /// <summary>
    /// Same 14-byte shape as HoldOFF; it sets neither flag.
    /// </summary>
    public void StopTest()
    {
      bufferOut.Clear();
      bufferOut.Add((byte)SubOrderTMSN.STOP_N);
      bufferOut.Add((byte)OrderCode.TMS);
      bufferOut.Add((byte)SubOrderTMS.STOP);

      uint uiforcefactor = CommandDef.GetForce_A_TMS(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(uiforcefactor));

      int iforceoffset = CommandDef.GetForce_B(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforceoffset));

      OrderTMS = SubOrderTMS.STOP;

      BitVector32 bv = new BitVector32(0);
      bv[bfOrder] = (int)SubOrderTMS.STOP;
      bufferOut.AddRange(BitConverter.GetBytes(bv.Data));

      // Tam total 128
      bufferOut.AddRange(new byte[BUFFERMAX - bufferOut.Count]);
    }
    /// <summary>
    /// Same 14-byte shape as GetState, and it also raises immediateAnswer.
    /// </summary>
    public void GetForceSensor()
    {
      bufferOut.Clear();
      bufferOut.Add((byte)SubOrderTMSN.GETFBRIDGE_N);
      bufferOut.Add((byte)OrderCode.TMS);
      bufferOut.Add((byte)SubOrderTMS.GETFBRIDGE);

      OrderTMS = SubOrderTMS.GETFBRIDGE;

      uint uiforcefactor = CommandDef.GetForce_A_TMS(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(uiforcefactor));

      int iforceoffset = CommandDef.GetForce_B(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforceoffset));

      BitVector32 bv = new BitVector32(0);
      bv[bfOrder] = (int)SubOrderTMS.GETFBRIDGE;
      bufferOut.AddRange(BitConverter.GetBytes(bv.Data));

      // Tam total 128
      bufferOut.AddRange(new byte[BUFFERMAX - bufferOut.Count]);

      immediateAnswer = true;
    }
    public void GetManualV()
    {
      bufferOut.Clear();
      bufferOut.Add((byte)SubOrderTMSN.GETMANUALV_N);
      bufferOut.Add((byte)OrderCode.TMS);
      bufferOut.Add((byte)SubOrderTMS.GETMANUALV);

      OrderTMS = SubOrderTMS.GETMANUALV;

      uint uiforcefactor = CommandDef.GetForce_A_TMS(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(uiforcefactor));

      int iforceoffset = CommandDef.GetForce_B(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforceoffset));

      BitVector32 bv = new BitVector32(0);
      bv[bfOrder] = (int)SubOrderTMS.GETMANUALV;
      bufferOut.AddRange(BitConverter.GetBytes(bv.Data));

      // Tam total 128
      bufferOut.AddRange(new byte[BUFFERMAX - bufferOut.Count]);

      immediateAnswer = true;
    }
    public void SetManualV(double dVmin, double dVmax)
    {
      bufferOut.Clear();
      bufferOut.Add((byte)SubOrderTMSN.SETMANUALV_N);
      bufferOut.Add((byte)OrderCode.TMS);
      bufferOut.Add((byte)SubOrderTMS.SETMANUALV);

      OrderTMS = SubOrderTMS.SETMANUALV;

      uint uiforcefactor = CommandDef.GetForce_A_TMS(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(uiforcefactor));

      int iforceoffset = CommandDef.GetForce_B(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforceoffset));

      BitVector32 bv = new BitVector32(0);
      bv[bfOrder] = (int)SubOrderTMS.SETMANUALV;
      bufferOut.AddRange(BitConverter.GetBytes(bv.Data));

      // Minimum then maximum, each through ConvertVToTMS, giving 14 + 8 = 22 counted bytes.
      int ivmin = ConvertVToTMS(dVmin);
      bufferOut.AddRange(BitConverter.GetBytes(ivmin));

      int ivmax = ConvertVToTMS(dVmax);
      bufferOut.AddRange(BitConverter.GetBytes(ivmax));
      // Tam total 128
      bufferOut.AddRange(new byte[BUFFERMAX - bufferOut.Count]);
    }
    public void GetCoeff()
    {
      bufferOut.Clear();
      bufferOut.Add((byte)SubOrderTMSN.GETCOEFF_N);
      bufferOut.Add((byte)OrderCode.TMS);
      bufferOut.Add((byte)SubOrderTMS.GETCOEFF);

      OrderTMS = SubOrderTMS.GETCOEFF;

      uint uiforcefactor = CommandDef.GetForce_A_TMS(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(uiforcefactor));

      int iforceoffset = CommandDef.GetForce_B(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforceoffset));

      BitVector32 bv = new BitVector32(0);
      bv[bfOrder] = (int)SubOrderTMS.GETCOEFF;
      bufferOut.AddRange(BitConverter.GetBytes(bv.Data));

      // Sensor index: FS100N gives 0, FS1kN 1, FS10kN 2 and FS100kN 3. Any other value, NONE
      // included, gives 8. It is written as a 4-byte int, hence 18 counted bytes.
      int iquat = 0;
      if(ForceSensor == CommandDef.ForceSensor.FS100N)
        iquat = 0;
      else if (ForceSensor == CommandDef.ForceSensor.FS1kN)
        iquat = 1;
      else if (ForceSensor == CommandDef.ForceSensor.FS10kN)
        iquat = 2;
      else if (ForceSensor == CommandDef.ForceSensor.FS100kN)
        iquat = 3;
      else
        iquat = 8;
      bufferOut.AddRange(BitConverter.GetBytes(iquat));

      // Tam total 128
      bufferOut.AddRange(new byte[BUFFERMAX - bufferOut.Count]);

      immediateAnswer = true;
    }
    /// <summary>
    /// A and B must each hold at least four entries, or indexing throws IndexOutOfRangeException;
    /// null arrays throw NullReferenceException. Entries past index 3 are ignored.
    /// </summary>
    public void SetCoeff(double[] A, int[] B)
    {
      bufferOut.Clear();
      bufferOut.Add((byte)SubOrderTMSN.SETCOEFF_N);
      bufferOut.Add((byte)OrderCode.TMS);
      bufferOut.Add((byte)SubOrderTMS.SETCOEFF);

      OrderTMS = SubOrderTMS.SETCOEFF;

      uint uiforcefactor = CommandDef.GetForce_A_TMS(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(uiforcefactor));

      int iforceoffset = CommandDef.GetForce_B(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforceoffset));

      BitVector32 bv = new BitVector32(0);
      bv[bfOrder] = (int)SubOrderTMS.SETCOEFF;
      bufferOut.AddRange(BitConverter.GetBytes(bv.Data));

      // Each pair goes out as two 4-byte floats: A[i] narrowed from double, and B[i] converted
      // from int. Ints beyond 2^24 lose precision, so 16777217 is stored as 16777216. Four pairs
      // give 14 + 32 = 46 counted bytes.
      float farray = (float)A[0];
      bufferOut.AddRange(BitConverter.GetBytes(farray));
      float iarray = B[0];
      bufferOut.AddRange(BitConverter.GetBytes(iarray));

      farray = (float)A[1];
      bufferOut.AddRange(BitConverter.GetBytes(farray));
      iarray = B[1];
      bufferOut.AddRange(BitConverter.GetBytes(iarray));

      farray = (float)A[2];
      bufferOut.AddRange(BitConverter.GetBytes(farray));
      iarray = B[2];
      bufferOut.AddRange(BitConverter.GetBytes(iarray));
      farray = (float)A[3];
      bufferOut.AddRange(BitConverter.GetBytes(farray));
      iarray = B[3];
      bufferOut.AddRange(BitConverter.GetBytes(iarray));

      // Tam total 128
      bufferOut.AddRange(new byte[BUFFERMAX - bufferOut.Count]);
    }

    public void Calibration(TestParams testParam)
    {
      bufferOut.Clear();
      bufferOut.Add((byte)SubOrderTMSN.CALIBMODE_N);
      bufferOut.Add((byte)OrderCode.TMS);
      bufferOut.Add((byte)SubOrderTMS.CALIBMODE);

      OrderTMS = SubOrderTMS.CALIBMODE;

      // Unlike the other TMS builders, the scaling pair here is fixed at factor 1 and offset 0
      // rather than taken from the sensor; testParam is not read.
      uint uiforcefactor = 1;
      bufferOut.AddRange(BitConverter.GetBytes(uiforcefactor));

      int iforceoffset = 0;
      bufferOut.AddRange(BitConverter.GetBytes(iforceoffset));

      BitVector32 bv = new BitVector32(0);
      bv[bfOrder] = (int)SubOrderTMS.CALIBMODE;
      bufferOut.AddRange(BitConverter.GetBytes(bv.Data));

      // Tam total 128
      bufferOut.AddRange(new byte[BUFFERMAX - bufferOut.Count]);

      testStart = true;
    }
    /// <summary>
    /// testParam is not read: the frame carries the sensor scaling pair and the order bits only,
    /// and building it raises testStart.
    /// </summary>
    public void MeasureForce(TestParams testParam)
    {
      bufferOut.Clear();
      bufferOut.Add((byte)SubOrderTMSN.MEASUREMODE_N);
      bufferOut.Add((byte)OrderCode.TMS);
      bufferOut.Add((byte)SubOrderTMS.MEASUREMODE);

      OrderTMS = SubOrderTMS.MEASUREMODE;

      uint uiforcefactor = CommandDef.GetForce_A_TMS(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(uiforcefactor));

      int iforceoffset = CommandDef.GetForce_B(ForceSensor);
      bufferOut.AddRange(BitConverter.GetBytes(iforceoffset));

      BitVector32 bv = new BitVector32(0);
      bv[bfOrder] = (int)SubOrderTMS.MEASUREMODE;
      bufferOut.AddRange(BitConverter.GetBytes(bv.Data));

      // Tam total 128
      bufferOut.AddRange(new byte[BUFFERMAX - bufferOut.Count]);

      testStart = true;
    }
    ///////////////////////////////////////Propiedades

    public System.Threading.AutoResetEvent SynchroImmediateAnswer
    {
      get { return synchroImmediateAnswer; }
    }
    public SubOrderTMS OrderTMS
    {
      get { return orderTMS;  }
      // Only the builders in this class assign it.
      private set { orderTMS = value; }
    }
    public CommandDef.ForceSensor ForceSensor
    {
      get { return forcesensor; }
      // A new sensor affects only frames built afterwards.
      set { forcesensor = value; }
    }
    public byte[] BufferOut
    { 
      // ToArray returns a new array on each call, so changes made by the caller do not reach the
      // internal frame.
      get { return bufferOut.ToArray(); }
    }
    public bool IsReady
    {
      // False after construction, since the list starts empty; true once any builder has padded
      // its frame to 128 bytes.
      get { return bufferOut.Count == BUFFERMAX; }
    }
    public bool ImmediateAnswer
    {
      get { return immediateAnswer; }
    }
    public bool TestStart
    {
      get { return testStart; }
    }
    
  }
}
