/*
 * Decodes fixed-size frames from the server into typed readings, and holds the static machine
 * constants and per-sensor tables used to scale them. ReceiveCommand takes one 16-byte buffer,
 * checks its length byte and picks a branch by the low nibble of byte 1. It fills only the fields
 * that branch reads, and IsReady turns true only when a branch accepted the frame. CommandDef
 * supplies the scaling constants, the per-sensor P, A and B tables, and converters between IEEE
 * single floats and the TMS float layout. COEFF frames write into the A and B tables, so their
 * values persist for every later caller of the CommandDef getters, while BitFieldTMSState maps the
 * 32-bit state word that IsProcessOK and IsProcessEnd test.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace RalneLio
{
    public class ReceiveCommand
    {
        /// <summary>
        /// Every frame must be exactly this many bytes and the constructor drops any other length;
        /// the field is public and writable, so changing it also changes the expected length byte,
        /// BUFFERSIZE - 4.
        /// </summary>
        public static int BUFFERSIZE = 16;
        /// <summary>
        /// Order codes sit in the low nibble of byte 1, so values above 0xF can't arrive. COEFF and
        /// COEFF_SYM share 0x0B, so comparing against either matches the same frames, and a switch
        /// can't list both as case labels.
        /// </summary>
        public enum OrderCode : byte
        {
            DATASTREAM = 0x08,
            STATE = 0x05,
            FBRIDGE = 0x0A,
            MANUALV = 0x9,

            COEFF = 0x0B,
            COEFF_SYM = 0x0B,
            COEFF_100N = 0x0C,
            COEFF_1kN = 0x0D,
            COEFF_10kN = 0x0E,
            COEFF_100kN = 0x0F


        }

        private enum OrderCodeN : byte
        {
            DATASTREAM_N = 12,
            STATE_N = 12,
            FBRIDGE_N = 12,
            MANUALV_N = 12,
            COEFF_N = 12
        }
        /// <summary>
        /// bfOrder covers bits 0-3 of byte 1 and bfCyclicPoint bits 4-7; InitBitFieldTMS must build
        /// them before any frame is read.
        /// </summary>
        private BitVector32.Section bfOrder;
        private BitVector32.Section bfCyclicPoint;
        private OrderCode order;
        private double force;
        private double position;
        /// <summary>
        /// Raw 32-bit state word, set only by STATE and DATASTREAM frames; otherwise it stays 0 and
        /// every BitFieldTMSState flag reads as clear.
        /// </summary>
        private int state;
        private int cyclicpoint;
        /// <summary>
        /// Defaults to FSYM, not NONE, because FSYM is the enum's zero value; only FBRIDGE and
        /// COEFF frames assign it.
        /// </summary>
        private CommandDef.ForceSensor forcesensor;
        private double coeffA;
        private double coeffB;
        private double manualVnormal;
        private double manualVmax;

        /// <summary>
        /// Gives a receive buffer of the only size the constructor accepts.
        /// </summary>
        public static byte[] MakeBuffer()
        {
            return (new byte[ReceiveCommand.BUFFERSIZE]);
        }

        private void InitBitFieldTMS()
        {
            bfOrder = BitVector32.CreateSection(0xF);
            bfCyclicPoint = BitVector32.CreateSection(0xF, bfOrder);
        }
        /// <summary>
        /// Receives a copy of the frame only after a branch accepted it; its count is what IsReady
        /// checks.
        /// </summary>
        private List<byte> bufferIn = new List<byte>();

        /// <summary>
        /// Parses one frame. Each rejected case (wrong length, undefined order code, length byte
        /// not 12) returns early with Order left at 0, which is no OrderCode member, and IsReady
        /// false. fs is used only to scale DATASTREAM force.
        /// </summary>
        public ReceiveCommand(byte[] buff, CommandDef.ForceSensor fs)
        {
            InitBitFieldTMS();


            if (buff.Rank != 1) return;
            if (buff.Length != BUFFERSIZE) return;
            // Byte 1 packs order code and cyclic point; for example 0x38 gives order 8
            // (DATASTREAM) and cyclic point 3.
            BitVector32 bv1 = new BitVector32((int)buff[1]);
            // IsDefined needs the value as byte, the enum's underlying type; passing the int from
            // the section would throw ArgumentException.
            if (!Enum.IsDefined(typeof(OrderCode), (byte)bv1[bfOrder]))
                return;

            if (bv1[bfOrder] == (int)OrderCode.STATE)
            {
                // Byte 0 is a length field that must read 12 for a 16-byte frame; every branch
                // repeats this check.
                if (buff[0] != BUFFERSIZE - 4) return;
                order = OrderCode.STATE;
                // The state word is bytes 9-12, read in BitConverter's host byte order.
                state = BitConverter.ToInt32(buff, 9);
                bufferIn.AddRange(buff);
            }
            else if (bv1[bfOrder] == (int)OrderCode.FBRIDGE)
            {
                if (buff[0] != BUFFERSIZE - 4) return;
                order = OrderCode.FBRIDGE;

                // Bytes 2-3 are read as a UTF-16 char and cast to ForceSensor, and a code outside
                // the enum falls back to NONE; for example bytes 0x07, 0x00 on a little-endian
                // host give FS1kN.
                if (!Enum.IsDefined(typeof(CommandDef.ForceSensor), (CommandDef.ForceSensor)BitConverter.ToChar(buff, 2)))
                    this.ForceSensor = CommandDef.ForceSensor.NONE;
                else this.ForceSensor = (CommandDef.ForceSensor)BitConverter.ToChar(buff, 2);
                bufferIn.AddRange(buff);
            }
            else if (bv1[bfOrder] == (int)OrderCode.DATASTREAM)
            {
                
                if (buff[0] != BUFFERSIZE - 4) return;

                order = OrderCode.DATASTREAM;

                // Layout: force Int16 at bytes 3-4, position Int32 at bytes 5-8, state Int32 at
                // bytes 9-12, with force and position scaled before storage.
                force = this.ConvertTMSToForce(BitConverter.ToInt16(buff, 3), fs);
                position = this.ConvertTMSToPosition(BitConverter.ToInt32(buff, 5));
                state = BitConverter.ToInt32(buff, 9);
                // Taken from the high nibble of byte 1; only DATASTREAM frames fill it.
                cyclicpoint = bv1[bfCyclicPoint];

                bufferIn.AddRange(buff);
            }
            else if (bv1[bfOrder] == (int)OrderCode.MANUALV)
            {
                if (buff[0] != BUFFERSIZE - 4) return;

                order = OrderCode.MANUALV;

                // Bytes 5-8 and 9-12 hold the two raw speeds, each scaled by ConvertTMSToV.
                this.ManualVnormal = ConvertTMSToV(BitConverter.ToInt32(buff, 5));
                this.ManualVmax = ConvertTMSToV(BitConverter.ToInt32(buff, 9));

                bufferIn.AddRange(buff);
            }
            else if ((bv1[bfOrder] >= (int)OrderCode.COEFF) && (bv1[bfOrder] <= (int)OrderCode.COEFF_100kN))
            {
                if (buff[0] != ReceiveCommand.BUFFERSIZE - 4) return;

                order = OrderCode.COEFF;

                if (bv1[bfOrder] == (int)OrderCode.COEFF_SYM)
                    this.ForceSensor = CommandDef.ForceSensor.FSYM;
                else if (bv1[bfOrder] == (int)OrderCode.COEFF_100N)
                    this.ForceSensor = CommandDef.ForceSensor.FS100N;
                else if (bv1[bfOrder] == (int)OrderCode.COEFF_1kN)
                    this.ForceSensor = CommandDef.ForceSensor.FS1kN;
                else if (bv1[bfOrder] == (int)OrderCode.COEFF_10kN)
                    this.ForceSensor = CommandDef.ForceSensor.FS10kN;
                else if (bv1[bfOrder] == (int)OrderCode.COEFF_100kN)
                    this.ForceSensor = CommandDef.ForceSensor.FS100kN;
                else this.ForceSensor = CommandDef.ForceSensor.NONE;

                // Coefficients arrive as plain IEEE singles through BitConverter, not through
                // TMS2IEEE.
                this.CoeffA = BitConverter.ToSingle(buff, 5);
                this.CoeffB = BitConverter.ToSingle(buff, 9);

                // This writes into the static A/B tables shared by all later force conversions.
                CommandDef.SetForce_A(ForceSensor, this.CoeffA);
                // The int cast truncates CoeffB toward zero, so 10.9 is stored in the table as 10.
                CommandDef.SetForce_B(ForceSensor, (int)this.CoeffB);

                bufferIn.AddRange(buff);
            }
            else
            {
                //error
            }

        }

        /// <summary>
        /// Divides by the binary span 65535 - 32768 = 32767, multiplies by (VMAX - VMIN) / VMAX,
        /// which is 1 while VMIN is 0, then by VMAXBAR / 60 / 1000 = 0.01. For example v = 32767
        /// gives 1 * 1 * 0.01 = 0.01.
        /// </summary>
        private double ConvertTMSToV(int v)
        {
            double res = v / (CommandDef.VMAXBIN - CommandDef.VMINBIN);
            res *= CommandDef.VMAX - CommandDef.VMIN;
            res /= CommandDef.VMAX;       //wypełnienie generatora
            res *= CommandDef.VMAXBAR / 60 / 1000;
            return res;
        }
        /// <summary>
        /// Divides the raw count by the sensor's P entry, then by 1000; FS100N (P = 100) turns 5000
        /// into 0.05. NONE and unlisted sensors use a divisor of 1, and the A and B tables play no
        /// part here.
        /// </summary>
        private double ConvertTMSToForce(short force, CommandDef.ForceSensor fs)
        {
            return force / CommandDef.GetForce_Prec(fs) / 1000;
        }

        /// <summary>
        /// Divides by IMP to get turns and scales by VMAXBAR / VMAX; the /1000 and *1000 cancel.
        /// For example pos 4000 gives 1, then 0.001, 0.6, 0.0005, and returns 0.5.
        /// </summary>
        private double ConvertTMSToPosition(int pos)
        {
            double Res = pos;
            Res /= CommandDef.IMP;
            Res /= 1000; //obroty
            Res *= CommandDef.VMAXBAR;
            Res /= CommandDef.VMAX;
            return Res*1000;

        }

        /// <summary>
        /// True only for an accepted frame, since each accepting branch copies all 16 bytes exactly
        /// once.
        /// </summary>
        public bool IsReady
        {
            get { return (this.bufferIn.Count == BUFFERSIZE); }

        }

        public OrderCode Order { get { return order; } }
        public int State { get { return this.state; } }

        /// <summary>
        /// Reads bit 8 of the state word (bfTestOK).
        /// </summary>
        public bool IsProcessOK
        {
            get
            {
                BitVector32 bm = new BitVector32(this.state);
                BitVector32.Section bs = BitFieldTMSState.bfTestOK;
                return (bm[bs] == 1);
            }
        }
        /// <summary>
        /// True when bit 8 (bfTestOK) or bit 2 (bfTestNOK) is set; state 0x4 gives true, state 0
        /// gives false.
        /// </summary>
        public bool IsProcessEnd
        {
            get
            {
                BitVector32 bm = new BitVector32(this.state);
                BitVector32.Section bsOK = BitFieldTMSState.bfTestOK;
                BitVector32.Section bsNOK = BitFieldTMSState.bfTestNOK;
                return ((bm[bsOK] == 1) || (bm[bsNOK] == 1));
            }
        }

        public double Position { get { return position; } }
        public double Force { get { return force; } }
        public int CyclicPoint { get { return cyclicpoint; } }

        public CommandDef.ForceSensor ForceSensor { get { return this.forcesensor; } set { this.forcesensor = value; } }
        public double CoeffA { get { return this.coeffA; } set { this.coeffA = value; } }
        public double CoeffB { get { return this.coeffB; } set { this.coeffB = value; } }

        public double ManualVnormal { get { return this.manualVnormal; } set { this.manualVnormal = value; } }
        public double ManualVmax { get { return this.manualVmax; } set { this.manualVmax = value; } }

    }

    //definicja poleceń dla serwera
    public class CommandDef
    {
        /// <summary>
        /// Reinterprets the float's bits through a pointer, so the assembly must allow unsafe code.
        /// The TMS word keeps a signed exponent in bits 24-31, a sign flag in bit 23 and the
        /// mantissa in bits 0-22. Zero becomes exponent 0x80 with all other bits clear. For
        /// example, 1.0f has exponent 127 - 127 = 0 and mantissa 0, so the result is 0.
        /// </summary>
        public static unsafe UInt32 IEEE2TMS(float IEEEf)
        {
		    int	IEEEi = *(int*)&IEEEf;
		    if (IEEEi == 0)
		    {
			    return 0x80000000;
		    }

		    // Removes the IEEE bias of 127, leaving e in -127..128 before it is packed into 8
		    // bits.
		    int e = (IEEEi >> 23) & 0xFF;
		    e -= 127;

		    int m = IEEEi & 0x7FFFFF;

		    UInt32 TMSi = 0;
		    if ((IEEEi & 2147483648) != 0)
		    {
			    // A negative power of two is stored as a mantissa of 0 with its exponent lowered
			    // by one. Other negative mantissas are negated (two's complement), as TMS2IEEE reads them.
			    if (m == 0) e--;
			    else if (0x400000 != m) // if (0x400000 == m) ERROR - invalid number
			    {
				    m = -m;
				    m = m & 0x7FFFFF;
			    }
			    TMSi |= 0x800000;
		    }

		    // Only the low 8 bits of e survive the shift and mask, so a negative exponent is
		    // stored in two's complement; -1 becomes 0xFF000000.
		    e <<= 24;
		    e &= unchecked((int)0xFF000000);

		    TMSi |= (UInt32)m;
		    TMSi |= (UInt32)e;		//TMSi[32]=e-127
		    return TMSi;
        }

        /// <summary>
        /// Reverses IEEE2TMS. Exponent byte 0x80 means zero; otherwise the signed exponent is
        /// re-biased by 127 and the 23 mantissa bits are copied unchanged, giving 1.m * 2^e.
        /// </summary>
        public static unsafe float TMS2IEEE(UInt32 TMSf)
        {
	        int	e = (int)((TMSf >> 24) & 0xff);
	        if (e == 0x80)
	        {					
		        return 0;
	        }
	        else if ((e & 0x80) != 0)
	        {
                // Sign-extends the exponent byte, so 0x81-0xFF become -127..-1.
                e |= unchecked((int)0xFFFFFF00); // extend sign  ~0xFF;
	        }
	        e = ((e + 127) & 0xFF) << 23;

	        float IEEEf;
	        (*(int*)&IEEEf) = (int)TMSf & 0x7FFFFF;
            (*(int*)&IEEEf) |= e;
	
	        // A negative TMS value means (-2 + 0.m) * 2^e, so 3 * 2^e is taken from the 1.m * 2^e
	        // already built. For 0xFF800000: e = -1, IEEEf = 0.5, tmp = 0.5, result 0.5 - 1.5 =
	        // -1.0, matching what IEEE2TMS gives for -1.0f.
	        if ((TMSf & 0x800000) != 0)
	        {							//add sign negative
		        float tmp = 0;
                (*(int*)&tmp) |= e;
		        tmp *= -3;
		        IEEEf += tmp;
	        }

	        return IEEEf;
        }

        /// <summary>
        /// Indices 0-4 stand for FS100N, FS1kN, FS10kN, FS100kN and FSYM, as the getter and setter
        /// switches map them. P must stay declared before A, because A's initializer reads P and
        /// static initializers run in textual order; otherwise P is still null and the type
        /// initializer throws.
        /// </summary>
        private static double[] P = new double[] { 100.0, 10.0, 1.0, 0.1, 1.0 };

        private static int[]	B =     new int[]{ 0, 10,  8,  10,   0 };
        private static double[] A = new double[5]{ 0.05*P[0], 0.5404537846656442*P[1], 5.793354327437467*P[2], 52.88896434629616*P[3], 1 };

        /// <summary>
        /// These return the live arrays, so writes through them change what every getter, including
        /// GetForce_A_TMS, reads afterwards.
        /// </summary>
        public static double[] GetA { get { return A; } }
        public static int[] GetB { get { return B; } }

        public static double GetForce_A(ForceSensor fs)
        {
            switch (fs)
            {
                case ForceSensor.FS100N: return A[0];
                case ForceSensor.FS1kN: return A[1];
                case ForceSensor.FS10kN: return A[2];
                case ForceSensor.FS100kN: return A[3];
                case ForceSensor.FSYM: return A[4];
            };
            // Sensors outside the five listed, such as NONE, get 1 here and in GetForce_Prec, and
            // 0 in GetForce_B.
            return 1;
        }
        /// <summary>
        /// NONE or any unlisted value leaves the table unchanged; SetForce_B behaves the same way.
        /// </summary>
        public static void SetForce_A(ForceSensor fs, double coeffA)
        {
            switch (fs)
            {
                case ForceSensor.FS100N: A[0] = coeffA; break;
                case ForceSensor.FS1kN: A[1] = coeffA; break;
                case ForceSensor.FS10kN: A[2] = coeffA; break;
                case ForceSensor.FS100kN: A[3] = coeffA; break;
                case ForceSensor.FSYM: A[4] = coeffA; break;
            };
        }

        public static double GetForce_Prec(ForceSensor fs)
        {
            switch (fs)
            {
                case ForceSensor.FS100N: return P[0]; 
                case ForceSensor.FS1kN: return P[1];
                case ForceSensor.FS10kN: return P[2]; 
                case ForceSensor.FS100kN: return P[3]; 
                case ForceSensor.FSYM: return P[4]; 
            };
            return 1;
        }
        /// <summary>
        /// Packs the A entry into the TMS float layout; FSYM's initial 1.0 gives 0. For an unlisted
        /// sensor it returns the plain word 1, not an encoded value.
        /// </summary>
        public static UInt32 GetForce_A_TMS(ForceSensor fs)
        {
            switch (fs)
            {
                case ForceSensor.FS100N: return IEEE2TMS((float)A[0]);
                case ForceSensor.FS1kN: return IEEE2TMS((float)A[1]);
                case ForceSensor.FS10kN: return IEEE2TMS((float)A[2]);
                case ForceSensor.FS100kN: return IEEE2TMS((float)A[3]);
                case ForceSensor.FSYM: return IEEE2TMS((float)A[4]); 
            };
            return 1;
        }

        public static int GetForce_B(ForceSensor fs)
        {
            switch (fs)
            {
                case ForceSensor.FS100N: return B[0];
                case ForceSensor.FS1kN: return B[1];
                case ForceSensor.FS10kN: return B[2];
                case ForceSensor.FS100kN: return B[3];
                case ForceSensor.FSYM: return B[4];
            };
            return 0;
        }

        public static void SetForce_B(ForceSensor fs, int coeffB)
        {
            switch (fs)
            {
                case ForceSensor.FS100N: B[0]=coeffB; break;
                case ForceSensor.FS1kN: B[1]=coeffB; break;
                case ForceSensor.FS10kN: B[2]=coeffB; break;
                case ForceSensor.FS100kN: B[3]=coeffB; break;
                case ForceSensor.FSYM: B[4]=coeffB; break;
            };
        }

        //wartość maxsymalna pomiaru siły
        public static double GetForce_Max(ForceSensor fs)
        {
            switch (fs)
            {
                case ForceSensor.FS100N: return 100;
                case ForceSensor.FS1kN: return 1000;
                case ForceSensor.FS10kN: return 10000;
                case ForceSensor.FS100kN: return 100000;
                case  ForceSensor.FSYM: return 1000;
            };
            return 0;
        }

        //dopuszczalny moment skręcający czujnika siły
        public static double GetForce_Torque(ForceSensor fs)
        {
            switch (fs)
            {
                case ForceSensor.FS100N: return 2.1;	//torque	kNm
                case ForceSensor.FS1kN: return 2.7;	//torque  	kNm
                case ForceSensor.FS10kN: return 3.5;	//torque	kNm
                case ForceSensor.FS100kN: return 13.5;	//torque	kNm
                case ForceSensor.FSYM: return 2;	//torque	kNm
                    
            };
            return 0;
        }

        /// <summary>
        /// These constants are public and writable, and the ReceiveCommand converters read them on
        /// each call, so a change applies to the next frame parsed.
        /// </summary>
        public static double VMIN = 0;
        public static double VMAX = 1200;
        public static double VMINBIN = 32768;
        public static double VMAXBIN = 65535;
        public static double VMAXBAR = 600.0;
        public static double IMP = 4000.0;
        
        public static double MMIN = 0;
        public static double MMAX = 16.7;
        public static double MMINBIN = 32768;
        public static double MMAXBIN = 58981;	//16.7mm
        public static double MAXFORCEBIN = 4095;
        /// <summary>
        /// BUFFSIZE1S below is its own literal, not derived from FAQUS, so changing one leaves the
        /// other as it is.
        /// </summary>
        public static double FAQUS = 500;	//czestotliwość próbkowania - 200Hz do 1kHz zalezy od wyboru w zakladce
        
        //czas próbkowania jest dokładnie równy FAQUS
        //ilosc probek na sekunde 
        public static int BUFFSIZE1S=500;
        public static int NBUFFBUFF=5000;
        public static int REFTABLE=500;	//odswierzanie wykresu 1s


        /// <summary>
        /// Computed once at type initialization, in declaration order: PID_P = 5 * 26213 / 10000 =
        /// 13.1065, PID_N_I = 500, PID_LIM_I = 5,000,000, PID_P_I = 0.026213. Later writes to FAQUS
        /// or MMAXBIN don't update them.
        /// </summary>
        public static double PID_P = 5.0*(MMAXBIN-MMINBIN)/10000;
        public static double PID_T_I = 1;
        public static int PID_N_I = (int)(PID_T_I*FAQUS);
        public static int PID_LIM_I = PID_N_I*10000;
        public static double PID_P_I = PID_P/PID_N_I;
        

        /// <summary>
        /// The constructor casts frame codes to these values; FSYM is 0, so it is also the default
        /// of any unset ForceSensor field.
        /// </summary>
        public enum ForceSensor
        {
            NONE = 0xF,
            FS100N = 0xD,
		    FS1kN = 0x7,
		    FS10kN = 0xE,
		    FS100kN = 0xB,
            FSYM = 0
        }


    }

    /// <summary>
    /// Each section starts right after the previous one, so they fill bits 0-31 of the state word
    /// in declaration order: bfServoWork is bit 0, bfTestNOK bit 2, bfTestOK bit 8, bfEmpty bits
    /// 21-23 and bfAMSwitch bit 31. Inserting or reordering a line shifts every later flag.
    /// </summary>
    public static class BitFieldTMSState
    {
        public static BitVector32.Section bfServoWork = BitVector32.CreateSection(0x1);
        public static BitVector32.Section bfPCData = BitVector32.CreateSection(0x1, bfServoWork);
        public static BitVector32.Section bfTestNOK = BitVector32.CreateSection(0x1, bfPCData);
        public static BitVector32.Section bfStopButton = BitVector32.CreateSection(0x1, bfTestNOK);
        public static BitVector32.Section bfLimitSwitchDown = BitVector32.CreateSection(0x1, bfStopButton);
        public static BitVector32.Section bfLimitSwitchUp = BitVector32.CreateSection(0x1, bfLimitSwitchDown);
        public static BitVector32.Section bfInvAlarm = BitVector32.CreateSection(0x1, bfLimitSwitchUp);
        public static BitVector32.Section bfPCStop = BitVector32.CreateSection(0x1, bfInvAlarm);
        public static BitVector32.Section bfTestOK = BitVector32.CreateSection(0x1, bfPCStop);
        public static BitVector32.Section bfPreLoadFinish = BitVector32.CreateSection(0x1, bfTestOK);
        public static BitVector32.Section bfPreLoadTimeout = BitVector32.CreateSection(0x1, bfPreLoadFinish);
        public static BitVector32.Section bfPreLoadStrainMax = BitVector32.CreateSection(0x1, bfPreLoadTimeout);
        public static BitVector32.Section bfHold = BitVector32.CreateSection(0x1, bfPreLoadStrainMax);
        public static BitVector32.Section bfOverThreshold = BitVector32.CreateSection(0x1, bfHold);
        public static BitVector32.Section bfBreak90 = BitVector32.CreateSection(0x1, bfOverThreshold);
        public static BitVector32.Section bfBreak = BitVector32.CreateSection(0x1, bfBreak90);
        public static BitVector32.Section bfMainForceMax = BitVector32.CreateSection(0x1, bfBreak);
        public static BitVector32.Section bfMainStrainMax = BitVector32.CreateSection(0x1, bfMainForceMax);
        public static BitVector32.Section bfMainTimeout = BitVector32.CreateSection(0x1, bfMainStrainMax);
        public static BitVector32.Section bfAllCycleEnd = BitVector32.CreateSection(0x1, bfMainTimeout);
        public static BitVector32.Section bfPreLoadIsPending = BitVector32.CreateSection(0x1, bfAllCycleEnd);
        /// <summary>
        /// A 3-bit section (mask 0x7) that fills bits 21-23, which places bfLimitSwitchUpOn at bit
        /// 24.
        /// </summary>
        public static BitVector32.Section bfEmpty = BitVector32.CreateSection(0x7, bfPreLoadIsPending);
        public static BitVector32.Section bfLimitSwitchUpOn = BitVector32.CreateSection(0x1, bfEmpty);
        public static BitVector32.Section bfLimitSwitchDownOn = BitVector32.CreateSection(0x1, bfLimitSwitchUpOn);
        public static BitVector32.Section bfButonDown = BitVector32.CreateSection(0x1, bfLimitSwitchDownOn);
        public static BitVector32.Section bfButtonStop = BitVector32.CreateSection(0x1, bfButonDown);
        public static BitVector32.Section bfButonUp = BitVector32.CreateSection(0x1, bfButtonStop);
        public static BitVector32.Section bfVSwitch = BitVector32.CreateSection(0x1, bfButonUp);
        public static BitVector32.Section bfButtonHold = BitVector32.CreateSection(0x1, bfVSwitch);
        public static BitVector32.Section bfAMSwitch = BitVector32.CreateSection(0x1, bfButtonHold);
    }
}
