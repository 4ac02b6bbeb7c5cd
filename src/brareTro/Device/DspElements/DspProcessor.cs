/*
 * Builds, once per process, a DSP model of a router, a sine generator and eight channels, each
 * with a mixer, compressor, ducker and parametric EQ. Every parameter's offset and mode is filled
 * from lookups in the Cruncher singleton. SendDspPreset drives the export: DspPresetDump fills the
 * shared mDspDump and mDspControls buffers from each element, then DumpAmpSettings renders the amp
 * settings. The result is a header followed by the DSP, control and amp blocks, each followed by
 * filler that pads it toward 256-character page boundaries. GetOffsetName resolves offsets
 * recorded while the output meters were set up.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using brareTro.Infrastructure;

namespace brareTro.Device.DspElements {
	public class DspProcessor : Common {
		#region Private Fields

		private const int AttnPresetMode = 1;
		/// <summary>
		/// Eight amps, eight sub-channels and four transmitters size the arrays and loops below.
		/// The slot formulas in DumpAmpSettings depend on these exact values, so changing them
		/// shifts the whole preset layout.
		/// </summary>
		private const int NumAmps = 8;
		private const int NumSubCh = 8;
		private const int NumTransmitters = 4;
		/// <summary>
		/// Page size of the preset layout: the amp settings and every block of the preset string are
		/// padded to whole pages of it.
		/// </summary>
		private const int PresetPageSizeBytes = 256;
		private const int PresetPartialTxPageSize = 5;
		private const bool M1Active = true;
		private const bool M2Active = true;
		private const bool M3Active = true;
		private const bool M4Active = true;

		/// <summary>
		/// Holds one settings line per slot; DumpAmpSettings fills slots 0 to 165 and reads back
		/// exactly those 166.
		/// </summary>
		private readonly string[] mAmpPresetSettings = new string [200];
		private static DspProcessor _instance;
		/// <summary>
		/// Holds control strings written by the elements' EncodeControls during DspPresetDump;
		/// SendDspPreset concatenates the non-null entries in index order.
		/// </summary>
		private string[] mDspControls = new string [50];
		/// <summary>
		/// Holds raw 64-bit DSP words from the elements' dump calls; only the first mDspDumpSize of
		/// them are encoded.
		/// </summary>
		private long[] mDspDump = new long [500];
		/// <summary>
		/// Number of words in mDspDump that the last DspPresetDump filled.
		/// </summary>
		private int mDspDumpSize;
		/// <summary>
		/// Maps a parameter offset to a readable name for GetOffsetName; only CreateMeters adds to
		/// it.
		/// </summary>
		private ConcurrentDictionary<int, string> mReadonlyMap = new ConcurrentDictionary<int, string> ();

		#endregion Private Fields

		#region Public Fields

		/// <summary>
		/// Written verbatim between tabs in the tail of the amp settings text.
		/// </summary>
		public string Rs485Address = "96";
		public int Rs485Master = 1;
		/// <summary>
		/// Rx arrays are indexed by sub-channel (8) and Tx arrays by transmitter (4), except
		/// TxSubFormatValue, which has 8 entries.
		/// </summary>
		public int[] RxBundleValue = new int [NumSubCh];
		public int[] RxPriorityValue = new int [NumSubCh];
		public int[,] RxSubMapValue = new int [NumSubCh, NumSubCh];
		public int[] TxBundleValue = new int [NumTransmitters];
		public int[] TxMaxUnicastValue = new int [NumTransmitters];

		public int[] TxPriorityValue = new int [NumTransmitters];
		public int[] TxSubCountValue = new int [NumTransmitters];
		public int[] TxSubFormatValue = new int [NumSubCh];
		public int[,] TxSubMapValue = new int [NumTransmitters, NumSubCh];
		public int[] TxUnicastValue = new int [NumTransmitters];
		public int ConductorPriorityValue;
		public int ModeRateControlValue;
		public int Rs485Bridge;

		#endregion Public Fields

		#region Private Constructors

		/// <summary>
		/// All Cruncher lookups run here, so the first GetInstance call bears the whole setup cost.
		/// </summary>
		private DspProcessor () {
			CreateControls (NumSubCh);
		}

		#endregion Private Constructors

		#region Public Methods

		/// <summary>
		/// Uses double-checked locking: the outer test skips the lock once the instance exists, and
		/// the inner test stops two threads that both saw null from each building one.
		/// </summary>
		public static DspProcessor GetInstance () {
			if (_instance == null) {
				lock (typeof (DspProcessor)) {
					if (_instance == null) {
						_instance = new DspProcessor ();
					}
				}
			}
			return _instance;
		}

		/// <summary>
		/// Returns the recorded name, or a message with the offset number when the offset is
		/// unknown, so an unknown offset neither throws nor yields null.
		/// </summary>
		public string GetOffsetName (int offset) {
			string name;
			if (!mReadonlyMap.TryGetValue (offset, out name)) {
				name = string.Format ("Offset {0} was not found", offset);
			}
			return name;
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Order matters here: CreateMeters writes into Compressor[i].OutputMeter, so it must run
		/// after the compressor array is filled.
		/// </summary>
		private void CreateControls (int numberOfChannels) {
			MatrixRouter = CreateRouter ();
			SineGen = CreateSine ();
			Mixer = new Mixer [numberOfChannels];
			Compressor = new Compressor [numberOfChannels];
			Ducker = new Ducker [numberOfChannels];
			Peq = new ParametricEQ [numberOfChannels];

			foreach (var i in Enumerable.Range (0, numberOfChannels)) {
				Mixer [i] = CreateMixer (i);
				Compressor [i] = CreateCompressor (i);
				Ducker [i] = CreateDucker (i);
				Peq [i] = CreateParametricEQ (i);
			}

			CreateMeters ();
		}

		/// <summary>
		/// Sets output meter offsets on the first eight compressors, using keys pk_1 to pk_8 under
		/// Compressor/Meters, and records each one as output_meter_n. Compressor must already hold
		/// at least NumAmps entries. TryAdd keeps the first name if two meters resolve to the same
		/// offset.
		/// </summary>
		private void CreateMeters () {
			Cruncher cruncher = Cruncher.GetInstance ();

			for (var i = 0; i < NumAmps; i++) {
				string key = string.Format ("pk_{0}", (i + 1));
				var offset = cruncher.CRUNCHER_FindDeviceParameterOffset ("Compressor/Meters", key).ToInt ();
				Compressor [i].OutputMeter.offset = offset;
				Compressor [i].OutputMeter.mode = cruncher.CRUNCHER_FindDeviceParameterMode ("Compressor/Meters", key);
				mReadonlyMap.TryAdd (offset, string.Format ("output_meter_{0}", i + 1));
			}
		}

		private static Router CreateRouter () {
			Cruncher cruncher = Cruncher.GetInstance ();
			var router = new Router ();
			int k = 0;
			// Fills 32 output_select slots: key output_select_1 goes to index 0 and
			// output_select_32 to index 31.
			for (int i = 1; i <= (NumAmps * NumTransmitters); i++) {
				var key = string.Format ("output_select_{0}", i);
				router.output_select [i - 1].offset = cruncher.CRUNCHER_FindDeviceParameterOffset ("25x32 Router", key).ToInt ();
				router.output_select [i - 1].mode = cruncher.CRUNCHER_FindDeviceParameterMode ("25x32 Router", key);
			}

			router.ramp.offset = cruncher.CRUNCHER_FindDeviceParameterOffset ("25x32 Router", "ramp").ToInt ();
			router.ramp.mode = cruncher.CRUNCHER_FindDeviceParameterMode ("25x32 Router", "ramp");

			// Here k always equals i. Each pass writes the same meter_input[k] three times, so the
			// offset and mode left in place are those looked up under Rtr_CN9_16_Meters.
			for (int i = 0; i < NumAmps; i++) {
				string key = string.Format ("pk_{0}", i + 1);
				router.meter_input [k].offset = cruncher.CRUNCHER_FindDeviceParameterOffset ("Rtr_A1_15_Meters", key).ToInt ();
				router.meter_input [k].mode = cruncher.CRUNCHER_FindDeviceParameterMode ("Rtr_A1_15_Meters", key);
				router.meter_input [k].offset = cruncher.CRUNCHER_FindDeviceParameterOffset ("Rtr_CN1_8_Meters", key).ToInt ();
				router.meter_input [k].mode = cruncher.CRUNCHER_FindDeviceParameterMode ("Rtr_CN1_8_Meters", key);
				router.meter_input [k].offset = cruncher.CRUNCHER_FindDeviceParameterOffset ("Rtr_CN9_16_Meters", key).ToInt ();
				router.meter_input [k].mode = cruncher.CRUNCHER_FindDeviceParameterMode ("Rtr_CN9_16_Meters", key);
				k++;
			}

			return router;
		}

		private static Sine CreateSine () {
			Cruncher cruncher = Cruncher.GetInstance ();
			var sine = new Sine ();
			sine.gen.omega.offset = cruncher.CRUNCHER_FindDeviceParameterOffset ("Sine", "omega").ToInt ();
			sine.gen.omega.mode = cruncher.CRUNCHER_FindDeviceParameterMode ("Sine", "omega");
			sine.gen.gain.offset = cruncher.CRUNCHER_FindDeviceParameterOffset ("Sine", "gain").ToInt ();
			sine.gen.gain.mode = cruncher.CRUNCHER_FindDeviceParameterMode ("Sine", "gain");
			return sine;
		}

		private static Mixer CreateMixer (int index) {
			Cruncher cruncher = Cruncher.GetInstance ();
			var mixer = new Mixer (index);
			// Device paths are 1-based, so index 0 resolves under Ducking/Mixer 1.
			var devicePath = string.Format ("Ducking/Mixer {0}", index + 1);
			mixer.hold_count.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "hold_count").ToInt ();
			mixer.hold_count.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "hold_count");
			mixer.input_1_output_1_send.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "input_1_output_1_send").ToInt ();
			mixer.input_1_output_1_send.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "input_1_output_1_send");
			mixer.input_2_output_1_send.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "input_2_output_1_send").ToInt ();
			mixer.input_2_output_1_send.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "input_2_output_1_send");
			mixer.ramp.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "ramp").ToInt ();
			mixer.ramp.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "ramp");
			return mixer;
		}

		private static Compressor CreateCompressor (int index) {
			Cruncher cruncher = Cruncher.GetInstance ();
			var compressor = new Compressor (index);
			// For example, index 3 resolves under Compressor/Compressor 4/Compressor.
			var devicePath = string.Format ("Compressor/Compressor {0}/Compressor", index + 1);
			compressor.DspRatio.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "dsp_ratio").ToInt ();
			compressor.DspRatio.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "dsp_ratio");
			compressor.Threshold.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "threshold").ToInt ();
			compressor.Threshold.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "threshold");
			compressor.DspRelease.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "dsp_release").ToInt ();
			compressor.DspRelease.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "dsp_release");
			compressor.DspBypass.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "dsp_bypass").ToInt ();
			compressor.DspBypass.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "dsp_bypass");
			compressor.DspAttack.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "dsp_attack").ToInt ();
			compressor.DspAttack.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "dsp_attack");
			compressor.Region.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "region").ToInt ();
			compressor.Region.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "region");
			compressor.SoftKnee.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "soft_knee").ToInt ();
			compressor.SoftKnee.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "soft_knee");
			return compressor;
		}

		private Ducker CreateDucker (int index) {
			Cruncher cruncher = Cruncher.GetInstance ();
			var ducker = new Ducker (index);
			var devicePath = string.Format ("Ducking/Ducker {0}/Ducker", index + 1);
			ducker.threshold.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "threshold").ToInt ();
			ducker.threshold.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "threshold");
			ducker.dsp_release.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "dsp_release").ToInt ();
			ducker.dsp_release.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "dsp_release");
			ducker.dsp_active.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "dsp_active").ToInt ();
			ducker.dsp_active.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "dsp_active");
			ducker.dsp_attack.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "dsp_attack").ToInt ();
			ducker.dsp_attack.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "dsp_attack");
			ducker.dsp_bypass.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "dsp_bypass").ToInt ();
			ducker.dsp_bypass.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "dsp_bypass");
			ducker.dsp_depth.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "dsp_depth").ToInt ();
			ducker.dsp_depth.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "dsp_depth");
			ducker.dsp_holdtime.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "dsp_hold_time").ToInt ();
			ducker.dsp_holdtime.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "dsp_hold_time");

			// Duckers 0 to 3 read their meters from A1_8_Meters, and duckers 4 to 7 from
			// A9_16_Meters.
			string meterSelectPath;
			if (index < 4) {
				meterSelectPath = "Ducking/A1_8_Meters";
			} else {
				meterSelectPath = "Ducking/A9_16_Meters";
			}

			// Within a group, position p = index mod 4 takes pk_(2p+1) as the input meter and
			// pk_(2p+2) as the key meter. For example, index 5 uses pk_3 and pk_4 under
			// A9_16_Meters. An index outside 0 to 7 leaves both meters unset.
			switch (index) {
				case 0:
				case 4:
					ducker.meter_input.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (meterSelectPath, "pk_1").ToInt ();
					ducker.meter_input.mode = cruncher.CRUNCHER_FindDeviceParameterMode (meterSelectPath, "pk_1");
					ducker.meter_key.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (meterSelectPath, "pk_2").ToInt ();
					ducker.meter_key.mode = cruncher.CRUNCHER_FindDeviceParameterMode (meterSelectPath, "pk_2");
					break;

				case 1:
				case 5:
					ducker.meter_input.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (meterSelectPath, "pk_3").ToInt ();
					ducker.meter_input.mode = cruncher.CRUNCHER_FindDeviceParameterMode (meterSelectPath, "pk_3");
					ducker.meter_key.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (meterSelectPath, "pk_4").ToInt ();
					ducker.meter_key.mode = cruncher.CRUNCHER_FindDeviceParameterMode (meterSelectPath, "pk_4");
					break;

				case 2:
				case 6:
					ducker.meter_input.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (meterSelectPath, "pk_5").ToInt ();
					ducker.meter_input.mode = cruncher.CRUNCHER_FindDeviceParameterMode (meterSelectPath, "pk_5");
					ducker.meter_key.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (meterSelectPath, "pk_6").ToInt ();
					ducker.meter_key.mode = cruncher.CRUNCHER_FindDeviceParameterMode (meterSelectPath, "pk_6");
					break;

				case 3:
				case 7:
					ducker.meter_input.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (meterSelectPath, "pk_7").ToInt ();
					ducker.meter_input.mode = cruncher.CRUNCHER_FindDeviceParameterMode (meterSelectPath, "pk_7");
					ducker.meter_key.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (meterSelectPath, "pk_8").ToInt ();
					ducker.meter_key.mode = cruncher.CRUNCHER_FindDeviceParameterMode (meterSelectPath, "pk_8");
					break;
			}
			return ducker;
		}

		private static ParametricEQ CreateParametricEQ (int index) {
			Cruncher cruncher = Cruncher.GetInstance ();
			var peq = new ParametricEQ (index);

			// Maps NumAmps EQ stages per channel at paths EQ/Parametric <channel> <stage>, both
			// 1-based; index 2 with i 0 gives EQ/Parametric 3 1.
			for (int i = 0; i < NumAmps; i++) {
				var devicePath = string.Format ("EQ/Parametric {0} {1}", index + 1, i + 1);
				peq.eq [i].a.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "a").ToInt ();
				peq.eq [i].a.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "a");
				peq.eq [i].b.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "b").ToInt ();
				peq.eq [i].b.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "b");
				peq.eq [i].hold_count.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "hold_count").ToInt ();
				peq.eq [i].hold_count.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "hold_count");
				peq.eq [i].clip.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "clip").ToInt ();
				peq.eq [i].clip.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "clip");
				peq.eq [i].minus_one.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "minus_one").ToInt ();
				peq.eq [i].minus_one.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "minus_one");
				peq.eq [i].g.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "g").ToInt ();
				peq.eq [i].g.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "g");
				peq.eq [i].ramp.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (devicePath, "ramp").ToInt ();
				peq.eq [i].ramp.mode = cruncher.CRUNCHER_FindDeviceParameterMode (devicePath, "ramp");
			}

			// The high-pass and low-pass filters use the same key set and differ only in their
			// path prefix.
			var highPassDevicePath = string.Format ("EQ/HP {0}", index + 1);
			peq.highPass.a_1.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (highPassDevicePath, "a_1").ToInt ();
			peq.highPass.a_1.mode = cruncher.CRUNCHER_FindDeviceParameterMode (highPassDevicePath, "a_1");
			peq.highPass.a_2.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (highPassDevicePath, "a_2").ToInt ();
			peq.highPass.a_2.mode = cruncher.CRUNCHER_FindDeviceParameterMode (highPassDevicePath, "a_2");
			peq.highPass.b_1.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (highPassDevicePath, "b_1").ToInt ();
			peq.highPass.b_1.mode = cruncher.CRUNCHER_FindDeviceParameterMode (highPassDevicePath, "b_1");
			peq.highPass.b_2.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (highPassDevicePath, "b_2").ToInt ();
			peq.highPass.b_2.mode = cruncher.CRUNCHER_FindDeviceParameterMode (highPassDevicePath, "b_2");
			peq.highPass.c_1.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (highPassDevicePath, "c_1").ToInt ();
			peq.highPass.c_1.mode = cruncher.CRUNCHER_FindDeviceParameterMode (highPassDevicePath, "c_1");
			peq.highPass.c_2.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (highPassDevicePath, "c_2").ToInt ();
			peq.highPass.c_2.mode = cruncher.CRUNCHER_FindDeviceParameterMode (highPassDevicePath, "c_2");
			peq.highPass.k.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (highPassDevicePath, "k").ToInt ();
			peq.highPass.k.mode = cruncher.CRUNCHER_FindDeviceParameterMode (highPassDevicePath, "k");
			peq.highPass.clip.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (highPassDevicePath, "clip").ToInt ();
			peq.highPass.clip.mode = cruncher.CRUNCHER_FindDeviceParameterMode (highPassDevicePath, "clip");

			var lowPassDevicePath = string.Format ("EQ/LP {0}", index + 1);
			peq.lowPass.a_1.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (lowPassDevicePath, "a_1").ToInt ();
			peq.lowPass.a_1.mode = cruncher.CRUNCHER_FindDeviceParameterMode (lowPassDevicePath, "a_1");
			peq.lowPass.a_2.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (lowPassDevicePath, "a_2").ToInt ();
			peq.lowPass.a_2.mode = cruncher.CRUNCHER_FindDeviceParameterMode (lowPassDevicePath, "a_2");
			peq.lowPass.b_1.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (lowPassDevicePath, "b_1").ToInt ();
			peq.lowPass.b_1.mode = cruncher.CRUNCHER_FindDeviceParameterMode (lowPassDevicePath, "b_1");
			peq.lowPass.b_2.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (lowPassDevicePath, "b_2").ToInt ();
			peq.lowPass.b_2.mode = cruncher.CRUNCHER_FindDeviceParameterMode (lowPassDevicePath, "b_2");
			peq.lowPass.c_1.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (lowPassDevicePath, "c_1").ToInt ();
			peq.lowPass.c_1.mode = cruncher.CRUNCHER_FindDeviceParameterMode (lowPassDevicePath, "c_1");
			peq.lowPass.c_2.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (lowPassDevicePath, "c_2").ToInt ();
			peq.lowPass.c_2.mode = cruncher.CRUNCHER_FindDeviceParameterMode (lowPassDevicePath, "c_2");
			peq.lowPass.k.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (lowPassDevicePath, "k").ToInt ();
			peq.lowPass.k.mode = cruncher.CRUNCHER_FindDeviceParameterMode (lowPassDevicePath, "k");
			peq.lowPass.clip.offset = cruncher.CRUNCHER_FindDeviceParameterOffset (lowPassDevicePath, "clip").ToInt ();
			peq.lowPass.clip.mode = cruncher.CRUNCHER_FindDeviceParameterMode (lowPassDevicePath, "clip");

			return peq;
		}

		#endregion Private Methods

		#region Properties

		public Router MatrixRouter { get; private set; }
		public Mixer[] Mixer { get; private set; }
		public Compressor[] Compressor { get; private set; }
		public Ducker[] Ducker { get; private set; }
		public ParametricEQ[] Peq { get; private set; }
		public Sine SineGen { get; private set; }

		#endregion Properties

		/// <summary>
		/// Walks the elements in a fixed order: the router, then each channel's mixer, compressor,
		/// ducker and EQ, then the sine generator. Each call receives the next free index and
		/// returns the one after its last write, so both buffers are packed contiguously in that
		/// order. Both indexes restart at 0 on every call, and mDspDumpSize ends as the total word
		/// count.
		/// </summary>
		public void DspPresetDump (int presetNum) {
			var pcontrol = 0;
			var pindex = 0;
			pindex = MatrixRouter.DumpDSPData (ref mDspDump, pindex);
			pcontrol = MatrixRouter.EncodeControls (ref mDspControls, pcontrol);
			foreach (var i in Enumerable.Range (0, NumSubCh)) {
				pindex = Mixer [i].DumpDSPData (ref mDspDump, pindex);
				pcontrol = Mixer [i].EncodeControls (ref mDspControls, pcontrol);
				pindex = Compressor [i].DumpDspData (ref mDspDump, pindex);
				pcontrol = Compressor [i].EncodeControls (ref mDspControls, pcontrol);
				pindex = Ducker [i].DumpDSPData (ref mDspDump, pindex);
				pcontrol = Ducker [i].EncodeControls (ref mDspControls, pcontrol);
				pindex = Peq [i].DumpDSPData (ref mDspDump, pindex);
				pcontrol = Peq [i].EncodeControls (ref mDspControls, pcontrol);
			}
			pindex = SineGen.DumpDSPData (ref mDspDump, pindex);
			pcontrol = SineGen.EncodeControls (ref mDspControls, pcontrol);
			mDspDumpSize = pindex;
		}

		/// <summary>
		/// Appends to pStr rather than replacing it; SendDspPreset passes an empty string. Returns
		/// the number of settings lines (166), not a character count.
		/// </summary>
		public int DumpAmpSettings (ref string pStr) {
			int i, j, k, l;
			string s, muteText;
			var attArray = new string [] {
				"0", "1", "2", "3", "2", "3"
			};

			//Tx per bundle level
			for (i = 0; i < NumTransmitters; i++) {
				// Fills slots 0 to 19 with five lines per transmitter; for example, transmitter 2
				// fills slots 10 to 14.
				mAmpPresetSettings [(i * 5)] = "txBundle " + i + " " + TxBundleValue [i];
				mAmpPresetSettings [(i * 5) + 1] = "txPriority " + i + " " + TxPriorityValue [i];
				mAmpPresetSettings [(i * 5) + 2] = "txUnicastMode " + i + " " + TxUnicastValue [i];
				mAmpPresetSettings [(i * 5) + 3] = "txMaxUnicast " + i + " " + TxMaxUnicastValue [i];
				mAmpPresetSettings [(i * 5) + 4] = "txSubCount " + i + " " + TxSubCountValue [i];
			}

			//Tx mode rate control
			mAmpPresetSettings [20] = "modeRateControl " + ModeRateControlValue;

			//Tx subch level
			for (i = 0; i < NumSubCh; i++) {
				for (j = 0; j < NumTransmitters; j++) {
					// Fills slots 21 to 52 at j*8 + i + 21, so transmitter 1, sub-channel 3 lands
					// at slot 32.
					mAmpPresetSettings [(j * 8) + i + NumSubCh * 2 + 5] = "txSubFormat " + j + " " + i + " " + TxSubFormatValue [j];
				}
			}

			//Tx subch map
			for (i = 0; i < NumSubCh; i++) {
				for (j = 0; j < NumTransmitters; j++) {
					// Fills slots 53 to 84 at j*8 + i + 53.
					mAmpPresetSettings [(j * 8) + i + NumSubCh * 6 + 5] = "txSubMap " + j + " " + i + " " + TxSubMapValue [j, i];
				}
			}

			//Rx per bundle level
			for (i = 0; i < NumSubCh; i++) {
				// Fills slots 85 to 100: the bundle goes at 85 + 2i and the priority right after
				// it.
				mAmpPresetSettings [(i * 2) + NumSubCh * 10 + 5] = "rxBundle " + i + " " + RxBundleValue [i];
				mAmpPresetSettings [(i * 2) + NumSubCh * 10 + 6] = "rxPriority " + i + " " + RxPriorityValue [i];
			}

			//Rx subch map
			for (i = 0; i < NumSubCh; i++) {
				for (j = 0; j < NumSubCh; j++) {
					// Fills slots 101 to 164 at i*8 + j + 101. The line text names j before i and
					// reads RxSubMapValue[j, i].
					mAmpPresetSettings [(i * 8) + j + NumSubCh * 12 + 5] = "rxSubMap " + j + " " + i + " " + RxSubMapValue [j, i];
				}
			}

			//conductor priority
			mAmpPresetSettings [NumSubCh * 20 + 5] = "conductorPriority " + ConductorPriorityValue;

			int size = 0;
			// Covers slots 0 to 165, with conductorPriority in slot 165. Each line plus its tab is
			// right-padded with '0' to 32 characters. A longer line is left as is, which shifts
			// every later position. When all 166 lines fit, the block is 5312 characters.
			for (i = 0; i < (NumSubCh * 20 + 6); i++) {
				s = mAmpPresetSettings [i] + "\t";
				l = 32 - s.Length;
				for (j = 0; j < l; j++) {
					s = s + "0";
				}

				pStr += s;
			}
			size = pStr.Length;
			// Pads to the next page boundary; when the text is already aligned a whole page of '0'
			// is added.
			l = PresetPageSizeBytes - (size % PresetPageSizeBytes);
			// For example, 5312 mod 256 is 192, so 64 zeros bring the block to 5376 characters, or
			// 21 pages.
			for (i = 0; i < l; i++) {
				pStr += "0";
			}
			var tailText = "";
			string levelText = "";

			//Level
			UpdateAttenuationLevel (AttnPresetMode, ref levelText);
			// The tab is appended before Substring runs, so a one-character level value puts the
			// tab into the mute field's prefix.
			levelText = levelText + '\t';
			tailText = tailText + levelText;

			//muteTypeGain--
			var mutesCount = 0;
			mutesCount++;
			mutesCount++;
			mutesCount++;
			mutesCount++; //always add 1 mute for each module for future use
			// The mute field starts with the first two characters of levelText, then '1'.
			// levelText must hold at least two characters, or Substring throws.
			muteText = levelText.Substring (0, 2) + "1";
			// The loop below reads outputMutes[0] through [7], so an array with fewer entries
			// throws.
			bool[] outputMutes = DeviceState.GetInstance ().OutputMutes;
			for (i = 0; i < mutesCount; i++) {
				// Shift binds tighter than |, so the odd-numbered mute contributes 2 << 1 = 4.
				// That makes k one of 0, 1, 4 or 5, and attArray maps these to '0', '1', '2' and
				// '3'. For example, when both mutes are set, 1 | 4 = 5, which is written as '3'.
				k = BoolToStateByte (outputMutes [i * 2], 1, 0) | BoolToStateByte (outputMutes [(i * 2) + 1], 2, 0) << 1;
				muteText = muteText + attArray [k];
			}
			muteText = muteText + '\t';
			tailText = tailText + muteText;

			//RS485 bridge etc
			int value = Rs485Bridge;
			// A bridge value of 1 is written as 2; any other value goes out unchanged.
			value = value == 1 ? value + 1 : value;
			var rs485Text = value.ToString () + '\t';
			rs485Text += Rs485Address + '\t';
			value = Rs485Master;
			rs485Text += value.ToString ();
			tailText = tailText + rs485Text;
			size = tailText.Length;
			// Pads the tab-separated level, mute and RS485 fields with '0' up to 256 characters; a
			// longer tail gets no padding.
			for (i = 0; i < (PresetPageSizeBytes - size); i++) {
				tailText = tailText + "0";
			}

			pStr = pStr + tailText;

			return (NumSubCh * 20 + 6);
		}

		/// <summary>
		/// Converts the given state to a numeric equivalent
		/// Example:
		///	True mode evaluates to 1.
		///	False mode evaluates to 0.
		/// </summary>
		/// <param name="state">State.</param>
		/// <returns></returns>
		private byte BoolToStateByte (bool state, byte trueByte, byte falseByte) {
			return state ? trueByte : falseByte;
		}

		/// <summary>
		/// Overwrites command with the device's current level value, discarding whatever it held
		/// before.
		/// </summary>
		public void UpdateAttenuationLevel (int mode, ref string command) {
			var deviceState = DeviceState.GetInstance ();
			command = deviceState.GetLevelValue ();
		}

		/// <summary>
		/// Performs ceiling division: RoundUp(1600, 256) is 7 and RoundUp(1536, 256) is 6. A modulo
		/// of 0 throws.
		/// </summary>
		int RoundUp (int size, int modulo) {
			int aux = size / modulo;
			if ((size % modulo) > 0) {
				aux = aux + 1;
			}

			return aux;
		}

		/// <summary>
		/// Refreshes the dump itself, so callers need no prior DspPresetDump. In the header, the
		/// first size field counts DSP words, the second counts control characters after padding,
		/// and the third counts amp settings lines.
		/// </summary>
		public string SendDspPreset (int presetNumber, PresetSendType outputType) {
			var dspText = string.Empty;
			var alarmText = string.Empty;
			var ampText = string.Empty;
			string txcmd = string.Empty;
			int x;

			//send preset
			var charactersPerWord = 16;

			DspPresetDump (presetNumber);

			//Send the amp settings
			var ampSize = DumpAmpSettings (ref ampText);

			var dspSize = mDspDumpSize;

			int z, a, b;
			//dsp
			for (z = 0; (z < dspSize); z++) {
				// A zero word is replaced by 32 in mDspDump itself before encoding, so the stored
				// dump changes too.
				if (mDspDump [z] == 0) {
					mDspDump [z] = 32;
				}
				// b holds the low 32 bits and a the high 32 bits, and the high half is emitted
				// first. The masked long shifts arithmetically, but the cast to int keeps only the
				// wanted 32 bits.
				b = (int)(mDspDump [z] & 0xFFFFFFFF);
				a = (int)((mDspDump [z] & unchecked ((long)0xFFFFFFFF00000000)) >> 32);
				dspText += Ltoa (a);
				dspText += Ltoa (b);
			}

			const int BytesPerTxPacket = PresetPageSizeBytes;
			// Padding is sized from dspSize * 16, not from dspText.Length. For example, 100 words
			// gives 1600 characters, 7 pages and 192 zeros; an exact multiple of 256 gets no
			// padding.
			var numBytes = dspSize * charactersPerWord;
			var dspPages = RoundUp (numBytes, BytesPerTxPacket);
			if ((numBytes % BytesPerTxPacket) != 0) {
				for (z = 0; (z < ((dspPages * BytesPerTxPacket) - numBytes)); z++) {
					dspText = dspText + "0";
				}
			}

			//alarm
			for (z = 0, x = mDspControls.Length; (z < x); z++) {
				// Null slots are skipped.
				if (mDspControls [z] != null) {
					alarmText += mDspControls [z];
				}
			}

			//alarm must have 256 bytes align
			var alarmBytes = alarmText.Length;
			// Unlike the DSP block, control text that is already aligned or empty still gets a
			// full 256 backspace characters.
			var alarmPadding = BytesPerTxPacket - (alarmBytes % BytesPerTxPacket);
			for (z = 0; (z < alarmPadding); z++) {
				alarmText = alarmText + "\b";
			}

			var alarmSize = alarmText.Length;

			var dataHeader = Hextoa (dspSize.ToString (), 4) + Hextoa (alarmSize.ToString (), 4) + Hextoa (ampSize.ToString (), 4) + "preset";
			// Pads the header with '0' up to 256 characters; a longer header is left unpadded.
			for (z = dataHeader.Length; (z < BytesPerTxPacket); z++) {
				dataHeader = dataHeader + "0";
			}
			// The final order is the header page, then the DSP words, the control text and the amp
			// settings.
			dataHeader = dataHeader + dspText;
			dataHeader = dataHeader + alarmText;
			dataHeader = dataHeader + ampText;

			txcmd = dataHeader;

			return txcmd;
		}
	}
}
