/*
 * Builds order frames with SendCommand and checks their bytes field by field, and decodes
 * hand-made answer frames with ReceiveCommand. Fields are read with BitConverter at fixed offsets.
 * Byte 0 holds the count of bytes that follow, byte 1 the order and byte 2 the sub-order. Next
 * come force coefficient A as a TMS float, B as an int, the control word at 11 and the values
 * after it. With the 1 kN sensor, forces travel as newtons times a precision of 10 and positions
 * as 8000 counts per mm. The coefficient test changes the static CommandDef state and puts it back
 * in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneLio;
using Xunit;

namespace RalneLioTests
{
    /// <summary>
    /// Order frames (SendCommand) and answer frames (ReceiveCommand). All tests that use the static
    /// sensor coefficients of CommandDef are here (run one at a time); the COEFF test restores them.
    /// </summary>
    public class CommandTests
    {
        /// <summary>
        /// Every frame here uses the 1 kN sensor, whose maximum is 1000 N and precision 10.
        /// </summary>
        const CommandDef.ForceSensor Fs1kN = CommandDef.ForceSensor.FS1kN;

        static int Bit(int word, int bit) { return (word >> bit) & 1; }
        /// <summary>
        /// The cast to uint makes the shift logical, so the top four bits come out as 0..15 even
        /// when bit 31 makes the word negative.
        /// </summary>
        static int OrderBits(int word) { return (int)((uint)word >> 28); }
        static int Int(byte[] f, int at) { return BitConverter.ToInt32(f, at); }
        /// <summary>
        /// Reads four bytes as a raw TMS-format word and converts it to an IEEE float so it can be
        /// compared with a plain float.
        /// </summary>
        static float Tms(byte[] f, int at) { return CommandDef.TMS2IEEE(BitConverter.ToUInt32(f, at)); }

        static TestParams Stretch()
        {
            var tp = new TestParams();
            tp.TypeTestParam.TypeOfTest = Tests.Stretch;
            tp.ForceSensor = Fs1kN;
            return tp;
        }

        /// <summary>An answer frame: payload length 12, order byte, the fields from byte 2 on.</summary>
        static byte[] Answer(byte order, params byte[][] fields)
        {
            var b = new List<byte> { 12, order };
            foreach (var fld in fields) b.AddRange(fld);
            // Pads with zeros up to BUFFERSIZE, so unset fields decode as zero. Fields longer than
            // the buffer make the array size negative, and OverflowException is thrown.
            b.AddRange(new byte[ReceiveCommand.BUFFERSIZE - b.Count]);
            return b.ToArray();
        }

        [Fact]
        public void NormalTestFrame()
        {
            var tp = Stretch();
            tp.DirectionOfMove = Direction.Up;
            tp.TestGeneralParam.V.SetUserValue(6, "mm/min");
            tp.EndConditionTestParam.Emax.IsActive = true;
            tp.EndConditionTestParam.ReturnPos = true;
            var sc = new SendCommand(Fs1kN);
            sc.Test(tp);
            var f = sc.BufferOut;

            // The buffer is 128 bytes; the length byte says how much of it is meaningful.
            Assert.Equal(128, f.Length);
            Assert.Equal(new byte[] { 58, 1, 2 }, f.Take(3).ToArray()); // length, TMS, NORMALMODE
            Assert.Equal(CommandDef.GetForce_A_TMS(Fs1kN), BitConverter.ToUInt32(f, 3));
            // Bytes 3-6 carry the sensor's A in TMS form and bytes 7-10 carry B as an int, both
            // taken from the static CommandDef tables.
            Assert.Equal(CommandDef.GetForce_B(Fs1kN), Int(f, 7));
            int w = Int(f, 11);
            // Order 2 in the top four bits marks a normal test; the cyclic frame below uses 3.
            Assert.Equal(2, OrderBits(w));
            Assert.Equal(1, Bit(w, 27)); // Up
            Assert.Equal(1, Bit(w, 24)); // threshold
            Assert.Equal(1, Bit(w, 23)); // Fmax always on
            Assert.Equal(1, Bit(w, 20)); // return
            Assert.Equal(1, Bit(w, 17)); // Emax
            Assert.Equal(0, Bit(w, 15) + Bit(w, 25) + Bit(w, 26)); // not cyclic, no break, no pre-load
            Assert.Equal(328, Int(f, 15));   // 6 mm/min: 1e-4 m/s * 60000 / 600 * 32767
            Assert.Equal(200, Int(f, 19));   // threshold 20 N, precision 10
            Assert.Equal(10000, Int(f, 43)); // Fmax off: the sensor maximum 1000 N
            Assert.Equal(80000, Int(f, 51)); // Emax 10 mm
            Assert.Equal(4238, Int(f, 55));  // torque 2.7, the last field, ends at 1 + 58
            // Bytes 59 onward stay zero because the length byte of 58 counts bytes 1 to 58.
            Assert.All(f.Skip(59), b => Assert.Equal(0, b));
            Assert.Equal(SendCommand.SubOrderTMS.NORMALMODE, sc.OrderTMS);
            Assert.True(sc.TestStart && sc.IsReady);
        }

        [Fact]
        public void CyclicTestFrame()
        {
            var tp = Stretch();
            tp.TypeTestParam.IsCyclicTest = true;
            tp.DirectionOfMove = Direction.Down;
            tp.TestCyclicParam.NCycles = 5;
            var sc = new SendCommand(Fs1kN);
            sc.TestCyclic(tp);
            var f = sc.BufferOut;

            // The cyclic frame is longer: 102 bytes follow the length byte, with sub-order 3.
            Assert.Equal(new byte[] { 102, 1, 3 }, f.Take(3).ToArray());
            int w = Int(f, 11);
            Assert.Equal(3, OrderBits(w));
            Assert.Equal(1, Bit(w, 14)); // force control
            Assert.Equal(1, Bit(w, 15)); // cyclic
            Assert.Equal(1, Bit(w, 27)); // Down is 1 in this frame
            // The normal speed field at offset 15 is not used in a cyclic frame and stays 0.
            Assert.Equal(0, Int(f, 15));
            Assert.Equal(200, Int(f, 19)); // cyclic threshold 20 N
            Assert.Equal(5, Int(f, 59));
            // Cyclic forces go as TMS floats in newtons times precision, so 200 N × 10 = 2000.
            Assert.Equal(2000f, Tms(f, 63)); // Load 200 N
            Assert.Equal(1000f, Tms(f, 67)); // Remove 100 N
            Assert.Equal(500, Int(f, 71));   // Tload 1 s at 500 Hz
            // 50 N/s at 500 Hz is 0.1 N per sample, and times precision 10 that gives 1.
            Assert.Equal(1f, Tms(f, 79));    // Vload 50 N/s per sample
            Assert.Equal(5e6f, Tms(f, 99));  // PID_LIM_I, the last field, ends at 1 + 102
            Assert.All(f.Skip(103), b => Assert.Equal(0, b));
        }

        [Fact]
        public void CyclicStrainFrameSendsRawCounts()
        {
            var tp = Stretch();
            tp.TypeTestParam.IsCyclicTest = true;
            tp.TestCyclicParam.TypeLoad = Loads.Stretch;
            tp.TestCyclicParam.Load.SetUserValue(1, "mm");
            tp.TestCyclicParam.Vload.SetUserValue(6, "mm/min");
            var sc = new SendCommand(Fs1kN);
            sc.TestCyclic(tp);
            var f = sc.BufferOut;

            // TypeLoad Stretch leaves bit 14 clear, so the cyclic values are positions, not
            // forces.
            Assert.Equal(0, Bit(Int(f, 11), 14));
            Assert.Equal(8000, Int(f, 63)); // 1 mm as position counts, not a TMS float
            Assert.Equal(328, Int(f, 79));  // speed as in the normal frame
        }

        [Fact]
        public void ActiveFmaxAndPreLoadReachNormalFrame()
        {
            var tp = Stretch();
            tp.TypeTestParam.IsPreLoadActivate = true;
            tp.PreLoadParam.F.SetUserValue(50, "N");
            tp.EndConditionTestParam.Fmax.IsActive = true;
            tp.EndConditionTestParam.Fmax.SetUserValue(500, "N");
            var sc = new SendCommand(Fs1kN);
            sc.Test(tp);
            var f = sc.BufferOut;

            // Bit 26 is the pre-load flag, which the normal frame above left clear.
            Assert.Equal(1, Bit(Int(f, 11), 26));
            Assert.Equal(500, Int(f, 27));  // pre-load force
            // An active Fmax replaces the sensor maximum that is written when Fmax is off: 500 N ×
            // 10 = 5000.
            Assert.Equal(5000, Int(f, 43)); // Fmax 500 N
        }

        [Fact]
        public void DecodesState()
        {
            int state = 1 | (1 << 8); // servo on, test OK
            // Seven zero bytes put the state int at bytes 9-12 of the answer.
            var rc = new ReceiveCommand(Answer(0x05, new byte[7], BitConverter.GetBytes(state)), Fs1kN);
            Assert.True(rc.IsReady);
            Assert.Equal(ReceiveCommand.OrderCode.STATE, rc.Order);
            Assert.Equal(state, rc.State);
            Assert.True(rc.IsProcessEnd && rc.IsProcessOK);
        }

        [Fact]
        public void DecodesForceBridge()
        {
            // The bridge code is sent as a two-byte char at bytes 2-3. The sensor passed in is
            // NONE, so FS10kN can only come from the answer.
            var rc = new ReceiveCommand(Answer(0x0A, BitConverter.GetBytes((char)0xE)), CommandDef.ForceSensor.NONE);
            Assert.True(rc.IsReady);
            Assert.Equal(ReceiveCommand.OrderCode.FBRIDGE, rc.Order);
            Assert.Equal(CommandDef.ForceSensor.FS10kN, rc.ForceSensor);
        }

        [Fact]
        public void DecodesDataStream()
        {
            int state = 1 << 2; // test not OK: ended
            // One pad byte comes first, then force as a short at 3-4, position as an int at 5-8
            // and the state word at 9-12.
            var rc = new ReceiveCommand(Answer(0x38, new byte[1],
                BitConverter.GetBytes((short)5000), BitConverter.GetBytes(4000), BitConverter.GetBytes(state)), Fs1kN);
            Assert.True(rc.IsReady);
            Assert.Equal(ReceiveCommand.OrderCode.DATASTREAM, rc.Order);
            Assert.Equal(0.5, rc.Force, 9);    // kN: 5000 / 10 / 1000
            // 4000 counts at 8000 per mm give 0.5 mm.
            Assert.Equal(0.5, rc.Position, 9); // mm
            Assert.Equal(3, rc.CyclicPoint);
            Assert.True(rc.IsProcessEnd);
            Assert.False(rc.IsProcessOK);
        }

        [Fact]
        public void DecodesManualSpeedsAsSetManualVSendsThem()
        {
            var sc = new SendCommand();
            sc.SetManualV(1e-4, 5e-3);
            var f = sc.BufferOut;
            // The eight bytes SetManualV writes from offset 15 are copied to offset 5 of an
            // answer. Sending and decoding must use the same speed encoding for the m/s values to
            // come back within 1e-6.
            var rc = new ReceiveCommand(Answer(0x09, new byte[3], f.Skip(15).Take(8).ToArray()), Fs1kN);
            Assert.True(rc.IsReady);
            Assert.Equal(ReceiveCommand.OrderCode.MANUALV, rc.Order);
            Assert.Equal(1e-4, rc.ManualVnormal, 6);
            Assert.Equal(5e-3, rc.ManualVmax, 6);
        }

        [Fact]
        public void CoeffAnswerUpdatesSensorCoefficients()
        {
            // The static coefficients are saved first, so the finally block can put them back for
            // the other tests whatever fails inside.
            double a = CommandDef.GetForce_A(Fs1kN);
            int b = CommandDef.GetForce_B(Fs1kN);
            try
            {
                // A and B arrive as IEEE floats, at bytes 5-8 and 9-12, after three pad bytes.
                var rc = new ReceiveCommand(Answer(0x0D, new byte[3], BitConverter.GetBytes(2.5f), BitConverter.GetBytes(-7.75f)), Fs1kN);
                Assert.True(rc.IsReady);
                Assert.Equal(ReceiveCommand.OrderCode.COEFF, rc.Order);
                Assert.Equal(Fs1kN, rc.ForceSensor);
                Assert.Equal(2.5, CommandDef.GetForce_A(Fs1kN));
                // -7.75 is stored as -7, so B is truncated toward zero, not rounded to -8.
                Assert.Equal(-7, CommandDef.GetForce_B(Fs1kN));
                // the next order carries the new coefficients
                var sc = new SendCommand(Fs1kN);
                // A plain GetState frame carries the coefficients too, so the new values appear at
                // offsets 3 and 7.
                sc.GetState();
                Assert.Equal(2.5f, Tms(sc.BufferOut, 3));
                Assert.Equal(-7, Int(sc.BufferOut, 7));
            }
            finally
            {
                CommandDef.SetForce_A(Fs1kN, a);
                CommandDef.SetForce_B(Fs1kN, b);
            }
        }

        [Fact]
        public void MalformedAnswersAreNotReady()
        {
            var wrongLength = Answer(0x05);
            // A length byte other than 12 is refused even with a known order.
            wrongLength[0] = 13;
            Assert.False(new ReceiveCommand(wrongLength, Fs1kN).IsReady);
            Assert.False(new ReceiveCommand(Answer(0x01), Fs1kN).IsReady);      // unknown order
            // A buffer shorter than the answer size gives a not-ready answer instead of an
            // exception.
            Assert.False(new ReceiveCommand(new byte[15], Fs1kN).IsReady);      // short buffer
            var unknownSensor = new ReceiveCommand(Answer(0x0A, BitConverter.GetBytes((char)3)), Fs1kN);
            Assert.True(unknownSensor.IsReady);
            // An unknown bridge code still gives a ready answer but maps to NONE, replacing the
            // sensor that was passed in.
            Assert.Equal(CommandDef.ForceSensor.NONE, unknownSensor.ForceSensor);
        }

        [Theory]
        [InlineData(0f, 0x80000000u)]
        [InlineData(1f, 0x00000000u)]
        [InlineData(12.5f, 0x03480000u)]
        [InlineData(-1f, 0xFF800000u)]
        [InlineData(-12.5f, 0x03B80000u)]
        public void TmsFloatConversion(float ieee, uint tms)
        {
            // Each pair is checked in both directions, so the two conversions must be exact
            // inverses for zero, one, negative and fractional values.
            Assert.Equal(tms, CommandDef.IEEE2TMS(ieee));
            Assert.Equal(ieee, CommandDef.TMS2IEEE(tms));
        }
    }
}
