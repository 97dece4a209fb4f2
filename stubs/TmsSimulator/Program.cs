// Stand-in for the testing machine's TMS controller, the device the program (MDIParent) talks to
// over TCP. It takes the 128-byte orders SendCommand builds and answers with the 16-byte frames
// ReceiveCommand and MDIParent read; test orders get about 500 DATASTREAM frames a second,
// computed on a simple specimen model (slack, elastic rise, yield, necking, break). Lines typed
// on its standard input act as the operator at the machine: "load <kN>" (force on the sensor for
// tare and calibration), "hold" and "stop" (the machine's HOLD and STOP buttons).
//
//   mono TmsSimulator.exe [--address 127.0.0.1] [--port 5001] [--sensor 100N|1kN|10kN|100kN]

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RalneLio;

namespace TmsSimulator
{
    class Program
    {
        static readonly string[] SensorNames = { "100N", "1kN", "10kN", "100kN" };
        static readonly CommandDef.ForceSensor[] Sensors = { CommandDef.ForceSensor.FS100N, CommandDef.ForceSensor.FS1kN, CommandDef.ForceSensor.FS10kN, CommandDef.ForceSensor.FS100kN };

        static int Main(string[] args)
        {
            string address = "127.0.0.1";
            int port = 5001;
            int sensor = 2;
            for (int i = 0; i < args.Length; i += 2)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                if (args[i] == "--address" && value != null) address = value;
                else if (args[i] == "--port" && value != null) port = int.Parse(value);
                else if (args[i] == "--sensor" && Array.IndexOf(SensorNames, value) >= 0) sensor = Array.IndexOf(SensorNames, value);
                else
                {
                    Console.WriteLine("usage: mono TmsSimulator.exe [--address 127.0.0.1] [--port 5001] [--sensor 100N|1kN|10kN|100kN]");
                    return 1;
                }
            }

            Machine machine = new Machine(Sensors[sensor], sensor);
            TcpListener listener = new TcpListener(IPAddress.Parse(address), port);
            listener.Start();
            Console.WriteLine("TMS stand-in (testing machine) on {0}:{1}, force sensor {2}; type: load <kN> | hold | stop", address, port, SensorNames[sensor]);

            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            Thread input = new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Enqueue(l); });
            input.IsBackground = true;
            input.Start();

            while (true)
            {
                using (Socket client = listener.AcceptSocket())
                {
                    client.NoDelay = true;
                    Console.WriteLine("connected: {0}", client.RemoteEndPoint);
                    try
                    {
                        Serve(client, machine, lines);
                    }
                    catch (SocketException)
                    {
                    }
                    machine.Disconnected();
                    Console.WriteLine("disconnected");
                }
            }
        }

        /// <summary>
        /// One connection: orders are read whole (128 bytes) and answered at once, typed lines are
        /// applied, and the frames due since the test started are sent as whole frames.
        /// </summary>
        static void Serve(Socket client, Machine machine, ConcurrentQueue<string> lines)
        {
            byte[] order = new byte[128];
            int have = 0;
            while (true)
            {
                while (client.Poll(0, SelectMode.SelectRead))
                {
                    int n = client.Receive(order, have, order.Length - have, SocketFlags.None);
                    if (n == 0) return;
                    have += n;
                    if (have < order.Length) continue;
                    have = 0;
                    byte[] answer = machine.Order(order);
                    if (answer != null) client.Send(answer);
                }
                string line;
                while (lines.TryDequeue(out line)) machine.Operator(line);

                List<byte> frames = new List<byte>();
                long due = machine.Clock.ElapsedMilliseconds * (long)CommandDef.FAQUS / 1000 - machine.Frames;
                for (long i = 0; i < due && machine.Running; i++)
                    frames.AddRange(machine.Step());
                if (frames.Count > 0) client.Send(frames.ToArray());
                Thread.Sleep(2);
            }
        }
    }

    /// <summary>
    /// The controller: its stored coefficients and manual speeds, and the test it runs. A test
    /// runs while the servo works; the frame that reports the servo off is the last one sent.
    /// </summary>
    class Machine
    {
        // Command-word bits as SendCommand.InitBitFieldTMS lays them out.
        const int ForceStrainBit = 14, EndStrainMainBit = 17, TimeoutPreLoadBit = 18, EndReturnBit = 20, MainTimeoutBit = 21,
            EndStrainPreLoadBit = 22, EndFmaxBit = 23, EndBreakBit = 25, PreLoadBit = 26, DirectionBit = 27;

        // Position units per mm (ReceiveCommand.ConvertTMSToPosition) and the fastest move per frame (10 mm/s).
        static readonly double PosPerMm = CommandDef.IMP * CommandDef.VMAX / CommandDef.VMAXBAR;
        static readonly double MaxStep = CommandDef.VMAXBAR / 60.0 / CommandDef.FAQUS;

        readonly CommandDef.ForceSensor _sensor;
        readonly double _prec, _maxForce;
        // The sensor's own factor and offset: they turn a force into its converter reading.
        readonly double _adcA;
        readonly int _adcB;
        // What GETCOEFF answers and SETCOEFF writes: the program's defaults to begin with.
        readonly double[] _coeffA = (double[])CommandDef.GetA.Clone();
        readonly int[] _coeffB = (int[])CommandDef.GetB.Clone();
        // 100 and 600 mm/min in the speed units of SETMANUALV.
        int _manualVNormal = 5461, _manualVMax = 32767;
        double _loadN;

        int _state;
        SendCommand.SubOrderTMS _mode;
        int _word;
        double _orderA, _orderB;
        bool _up, _returning, _preload, _forceControl;
        double _x, _speed, _target, _peak;
        short _raw;
        int _ticks, _pointTicks, _preloadHeld, _cyclicPoint, _cycles;
        Specimen _specimen;
        // order fields: forces in TMS force units, lengths in mm, speeds in mm (or force units) per frame, times in frames
        double _threshold, _preloadForce, _preloadSpeed, _preloadStrain, _fbreak, _fmax, _emax, _load, _remove, _vload, _vremove;
        int _preloadTime, _timeout, _nCycles, _tload, _tremove;

        public Stopwatch Clock = new Stopwatch();
        public long Frames;
        public bool Running;

        public Machine(CommandDef.ForceSensor sensor, int index)
        {
            _sensor = sensor;
            _prec = CommandDef.GetForce_Prec(sensor);
            _maxForce = CommandDef.GetForce_Max(sensor);
            _adcA = _coeffA[index];
            _adcB = _coeffB[index];
        }

        /// <summary>
        /// Carries out one order; returns the answer for the GET orders, null for the rest.
        /// </summary>
        public byte[] Order(byte[] o)
        {
            // ATMEL PC orders (INITCOM) have no answer.
            if (o[1] != 1) return null;
            SendCommand.SubOrderTMS order = (SendCommand.SubOrderTMS)o[2];
            // CYCLICMODE and LASTTESTMODE share the code 3; the program sends only CYCLICMODE
            if (order != SendCommand.SubOrderTMS.GETSTATE) Console.WriteLine("order {0}", order == SendCommand.SubOrderTMS.CYCLICMODE ? "CYCLICMODE" : order.ToString());
            byte[] f;
            switch (order)
            {
                case SendCommand.SubOrderTMS.GETSTATE:
                    return Frame((byte)ReceiveCommand.OrderCode.STATE, 0, _state);
                case SendCommand.SubOrderTMS.GETFBRIDGE:
                    f = Frame((byte)ReceiveCommand.OrderCode.FBRIDGE, 0, 0);
                    BitConverter.GetBytes((char)_sensor).CopyTo(f, 2);
                    return f;
                case SendCommand.SubOrderTMS.GETMANUALV:
                    return Frame((byte)ReceiveCommand.OrderCode.MANUALV, _manualVNormal, _manualVMax);
                case SendCommand.SubOrderTMS.GETCOEFF:
                    // sensor index 0..3 answers as COEFF_100N..COEFF_100kN, any other as COEFF_SYM
                    int i = BitConverter.ToInt32(o, 15);
                    if (i < 0 || i > 3) i = 4;
                    f = Frame((byte)(i < 4 ? (int)ReceiveCommand.OrderCode.COEFF_100N + i : (int)ReceiveCommand.OrderCode.COEFF_SYM), 0, 0);
                    BitConverter.GetBytes((float)_coeffA[i]).CopyTo(f, 5);
                    BitConverter.GetBytes((float)_coeffB[i]).CopyTo(f, 9);
                    return f;
                case SendCommand.SubOrderTMS.SETCOEFF:
                    for (int k = 0; k < 4; k++)
                    {
                        _coeffA[k] = BitConverter.ToSingle(o, 15 + 8 * k);
                        _coeffB[k] = (int)BitConverter.ToSingle(o, 19 + 8 * k);
                    }
                    return null;
                case SendCommand.SubOrderTMS.SETMANUALV:
                    _manualVNormal = BitConverter.ToInt32(o, 15);
                    _manualVMax = BitConverter.ToInt32(o, 19);
                    return null;
                case SendCommand.SubOrderTMS.STOP:
                    if (Bit(BitFieldTMSState.bfServoWork)) End(BitFieldTMSState.bfPCStop, false);
                    return null;
                case SendCommand.SubOrderTMS.HOLDOFF:
                    Set(BitFieldTMSState.bfHold, false);
                    return null;
                case SendCommand.SubOrderTMS.TIMEOUTOFF:
                    if (!Bit(BitFieldTMSState.bfMainTimeout) || !Bit(BitFieldTMSState.bfServoWork)) return null;
                    // order 7 in the command word: go on; order 0: end with the timeout
                    if (((BitConverter.ToInt32(o, 11) >> 28) & 0xF) == 7)
                    {
                        Set(BitFieldTMSState.bfMainTimeout, false);
                        _ticks = 0;
                    }
                    else
                        End(BitFieldTMSState.bfMainTimeout, false);
                    return null;
                case SendCommand.SubOrderTMS.SETL0:
                case SendCommand.SubOrderTMS.NORMALMODE:
                case SendCommand.SubOrderTMS.CYCLICMODE:
                case SendCommand.SubOrderTMS.CALIBMODE:
                case SendCommand.SubOrderTMS.MEASUREMODE:
                    Start(order, o);
                    return null;
            }
            return null;
        }

        void Start(SendCommand.SubOrderTMS order, byte[] o)
        {
            _mode = order;
            _orderA = CommandDef.TMS2IEEE(BitConverter.ToUInt32(o, 3));
            _orderB = BitConverter.ToInt32(o, 7);
            _word = BitConverter.ToInt32(o, 11);
            _state = 0;
            Set(BitFieldTMSState.bfServoWork, true);
            _x = _peak = _target = 0;
            _raw = 0;
            _ticks = _cyclicPoint = _cycles = _pointTicks = _preloadHeld = 0;
            _returning = false;
            _specimen = new Specimen(_maxForce);
            _up = WordBit(DirectionBit) == (order == SendCommand.SubOrderTMS.CYCLICMODE ? 0 : 1);
            _preload = false;
            if (order == SendCommand.SubOrderTMS.SETL0)
            {
                _speed = Speed(BitConverter.ToInt32(o, 15));
                _threshold = BitConverter.ToInt32(o, 27);
            }
            else if (order == SendCommand.SubOrderTMS.NORMALMODE || order == SendCommand.SubOrderTMS.CYCLICMODE)
            {
                _speed = Speed(BitConverter.ToInt32(o, 15));
                _threshold = BitConverter.ToInt32(o, 19);
                _preload = WordBit(PreLoadBit) == 1;
                _preloadTime = BitConverter.ToInt32(o, 23);
                _preloadForce = BitConverter.ToInt32(o, 27);
                _preloadSpeed = Speed(BitConverter.ToInt32(o, 31));
                _preloadStrain = BitConverter.ToInt32(o, 35) / PosPerMm;
                _fbreak = BitConverter.ToInt32(o, 39);
                _fmax = BitConverter.ToInt32(o, 43);
                _timeout = BitConverter.ToInt32(o, 47);
                _emax = BitConverter.ToInt32(o, 51) / PosPerMm;
            }
            if (order == SendCommand.SubOrderTMS.CYCLICMODE)
            {
                // force control: TMS floats in force units (per frame); strain control: lengths and speeds
                _forceControl = WordBit(ForceStrainBit) == 1;
                _nCycles = BitConverter.ToInt32(o, 59);
                _load = _forceControl ? CommandDef.TMS2IEEE(BitConverter.ToUInt32(o, 63)) : BitConverter.ToInt32(o, 63) / PosPerMm;
                _remove = _forceControl ? CommandDef.TMS2IEEE(BitConverter.ToUInt32(o, 67)) : BitConverter.ToInt32(o, 67) / PosPerMm;
                _tload = BitConverter.ToInt32(o, 71);
                _tremove = BitConverter.ToInt32(o, 75);
                _vload = _forceControl ? CommandDef.TMS2IEEE(BitConverter.ToUInt32(o, 79)) : Speed(BitConverter.ToInt32(o, 79));
                _vremove = Math.Abs(_forceControl ? CommandDef.TMS2IEEE(BitConverter.ToUInt32(o, 83)) : Speed(BitConverter.ToInt32(o, 83)));
                _cyclicPoint = 1;
            }
            Frames = 0;
            Clock.Restart();
            Running = true;
        }

        /// <summary>
        /// One frame of the running test. The frame that reports the servo off ends the test.
        /// </summary>
        public byte[] Step()
        {
            if (Bit(BitFieldTMSState.bfServoWork))
            {
                bool stopped = Bit(BitFieldTMSState.bfHold) || Bit(BitFieldTMSState.bfMainTimeout);
                if (_returning)
                {
                    _x = Math.Max(0, _x - MaxStep);
                    if (_x == 0) Set(BitFieldTMSState.bfServoWork, false);
                }
                else if (!stopped)
                    Move();
                double force = _mode == SendCommand.SubOrderTMS.CALIBMODE || _mode == SendCommand.SubOrderTMS.MEASUREMODE ? _loadN : _specimen.Force(_x);
                _raw = Reading(force);
                if (!_returning && !stopped && Bit(BitFieldTMSState.bfServoWork)) Check();
            }
            byte[] f = Frame((byte)((int)ReceiveCommand.OrderCode.DATASTREAM | _cyclicPoint << 4), (int)Math.Round((_up ? 1 : -1) * _x * PosPerMm), _state);
            BitConverter.GetBytes(_raw).CopyTo(f, 3);
            Frames++;
            if (!Bit(BitFieldTMSState.bfServoWork))
            {
                Running = false;
                Console.WriteLine("test ended: {0}", Names(_state));
            }
            return f;
        }

        void Move()
        {
            _ticks++;
            if (_preload)
            {
                // to the pre-load force, held there for its time when that is active, or to its elongation
                if (_preloadHeld == 0 && _raw < _preloadForce) _x += _preloadSpeed;
                else _preloadHeld++;
                if ((_preloadHeld > 0 && (WordBit(TimeoutPreLoadBit) == 0 || _preloadHeld >= _preloadTime))
                    || (WordBit(EndStrainPreLoadBit) == 1 && _x >= _preloadStrain))
                {
                    _preload = false;
                    Set(BitFieldTMSState.bfPreLoadFinish, true);
                }
            }
            else if (_mode == SendCommand.SubOrderTMS.SETL0 || _mode == SendCommand.SubOrderTMS.NORMALMODE)
                _x += _speed;
            else if (_mode == SendCommand.SubOrderTMS.CYCLICMODE)
                Cycle();
        }

        /// <summary>
        /// Cyclic point 1 ramps to the load, 2 holds it, 3 ramps to the remove level, 4 holds it.
        /// </summary>
        void Cycle()
        {
            if (_cyclicPoint == 1)
            {
                _target = Math.Min(_target + _vload, _load);
                if (_target >= _load) { _cyclicPoint = 2; _pointTicks = 0; }
            }
            else if (_cyclicPoint == 2)
            {
                if (++_pointTicks >= _tload) _cyclicPoint = 3;
            }
            else if (_cyclicPoint == 3)
            {
                _target = Math.Max(_target - _vremove, _remove);
                if (_target <= _remove) { _cyclicPoint = 4; _pointTicks = 0; }
            }
            else if (++_pointTicks >= _tremove)
            {
                if (++_cycles >= _nCycles)
                {
                    End(BitFieldTMSState.bfAllCycleEnd, true);
                    return;
                }
                _cyclicPoint = 1;
            }
            if (_forceControl)
            {
                // the move that would bring the elastic specimen to the target force
                double step = (_target - _raw) / (_specimen.Stiffness * _prec);
                _x += Math.Max(-MaxStep, Math.Min(MaxStep, step));
            }
            else
                _x = _target;
        }

        void Check()
        {
            if (_mode == SendCommand.SubOrderTMS.CALIBMODE || _mode == SendCommand.SubOrderTMS.MEASUREMODE) return;
            if (_raw >= _threshold) Set(BitFieldTMSState.bfOverThreshold, true);
            if (_mode == SendCommand.SubOrderTMS.SETL0)
            {
                if (Bit(BitFieldTMSState.bfOverThreshold)) End(BitFieldTMSState.bfOverThreshold, true);
                return;
            }
            _peak = Math.Max(_peak, _raw);
            if (WordBit(EndFmaxBit) == 1 && _raw >= _fmax)
                End(BitFieldTMSState.bfMainForceMax, true);
            else if (WordBit(EndStrainMainBit) == 1 && _x >= _emax)
                End(BitFieldTMSState.bfMainStrainMax, true);
            else if (_specimen.Broken && WordBit(EndBreakBit) == 1 && _raw < _fbreak)
                End(BitFieldTMSState.bfBreak, true);
            else if (_specimen.Broken && WordBit(EndBreakBit) == 0 && _raw < _peak * 0.1)
                End(BitFieldTMSState.bfBreak90, true);
            else if (WordBit(MainTimeoutBit) == 1 && _ticks >= _timeout)
                Set(BitFieldTMSState.bfMainTimeout, true);
        }

        /// <summary>
        /// Ends the test: TestOK for an end condition, TestNOK for a stop. After an end condition
        /// with "return" ordered the crosshead first goes back to the start, servo on.
        /// </summary>
        void End(BitVector32.Section reason, bool ok)
        {
            Set(reason, true);
            Set(ok ? BitFieldTMSState.bfTestOK : BitFieldTMSState.bfTestNOK, true);
            if (ok && WordBit(EndReturnBit) == 1 && _x > 0)
                _returning = true;
            else
                Set(BitFieldTMSState.bfServoWork, false);
        }

        /// <summary>
        /// A typed line: the operator at the machine.
        /// </summary>
        public void Operator(string line)
        {
            string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            double kn;
            if (w.Length == 2 && w[0] == "load" && double.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out kn))
            {
                _loadN = kn * 1000.0;
                Console.WriteLine("load {0} kN on the sensor", kn);
            }
            else if (w.Length == 1 && w[0] == "hold" && Bit(BitFieldTMSState.bfServoWork))
                Set(BitFieldTMSState.bfHold, true);
            else if (w.Length == 1 && w[0] == "stop" && Bit(BitFieldTMSState.bfServoWork))
                End(BitFieldTMSState.bfStopButton, false);
            else if (w.Length > 0)
                Console.WriteLine("type: load <kN> | hold | stop (hold and stop during a test)");
        }

        public void Disconnected()
        {
            Running = false;
            Set(BitFieldTMSState.bfServoWork, false);
        }

        /// <summary>
        /// The force as the controller reports it: (reading + B) * A with the order's factor and offset.
        /// </summary>
        short Reading(double forceN)
        {
            int adc = (int)Math.Round(forceN * _prec / _adcA) - _adcB;
            double raw = Math.Round((adc + _orderB) * _orderA);
            return (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, raw));
        }

        /// <summary>
        /// A speed of the orders (SendCommand.ConvertVToTMS) in mm per frame.
        /// </summary>
        static double Speed(int v)
        {
            return v / (CommandDef.VMAXBIN - CommandDef.VMINBIN) * (CommandDef.VMAX - CommandDef.VMIN) / CommandDef.VMAX * CommandDef.VMAXBAR / 60.0 / CommandDef.FAQUS;
        }

        static byte[] Frame(byte order, int at5, int at9)
        {
            byte[] f = new byte[ReceiveCommand.BUFFERSIZE];
            f[0] = (byte)(ReceiveCommand.BUFFERSIZE - 4);
            f[1] = order;
            BitConverter.GetBytes(at5).CopyTo(f, 5);
            BitConverter.GetBytes(at9).CopyTo(f, 9);
            return f;
        }

        int WordBit(int bit)
        {
            return (_word >> bit) & 1;
        }

        bool Bit(BitVector32.Section s)
        {
            return new BitVector32(_state)[s] == 1;
        }

        void Set(BitVector32.Section s, bool on)
        {
            BitVector32 bv = new BitVector32(_state);
            bv[s] = on ? 1 : 0;
            _state = bv.Data;
        }

        static string Names(int state)
        {
            List<string> names = new List<string>();
            foreach (var fi in typeof(BitFieldTMSState).GetFields())
                if (new BitVector32(state)[(BitVector32.Section)fi.GetValue(null)] != 0) names.Add(fi.Name.Substring(2));
            return string.Join(" ", names);
        }
    }

    /// <summary>
    /// A tension specimen in the grips, scaled to the sensor: slack, elastic rise to half the
    /// sensor's maximum, yield with hardening to 60 %, necking, break. Lengths in mm, forces in N.
    /// </summary>
    class Specimen
    {
        const double Slack = 0.05, ElasticAtYield = 0.2, PlasticAtTop = 0.8, PlasticAtBreak = 1.2;
        readonly double _yield, _top, _hardening, _necking;
        double _plastic, _force;

        public double Stiffness;
        public bool Broken;

        public Specimen(double sensorMax)
        {
            _yield = 0.5 * sensorMax;
            _top = 0.6 * sensorMax;
            Stiffness = _yield / ElasticAtYield;
            _hardening = (_top - _yield) / PlasticAtTop;
            _necking = 0.15 * sensorMax / (PlasticAtBreak - PlasticAtTop);
        }

        /// <summary>
        /// The force at crosshead travel x; once broken it falls away within a few frames.
        /// </summary>
        public double Force(double x)
        {
            if (Broken) return _force *= 0.7;
            bool hardening = _plastic < PlasticAtTop;
            double yield = hardening ? _yield + _hardening * _plastic : _top - _necking * (_plastic - PlasticAtTop);
            double trial = Stiffness * (x - Slack - _plastic);
            if (trial > yield)
            {
                _plastic += (trial - yield) / (Stiffness + (hardening ? _hardening : -_necking));
                Broken = _plastic >= PlasticAtBreak;
            }
            _force = Math.Max(0, Stiffness * (x - Slack - _plastic));
            return _force;
        }
    }
}
