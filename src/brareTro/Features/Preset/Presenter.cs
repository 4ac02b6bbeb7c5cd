/*
 * Stores and recalls the selected preset, either on the device or through .cfg files. Storing to
 * the DSP and recalling from a file both end in ProcessPresetData, which splits the preset string
 * into 256-character pages, sends up to five pages per PresetCommand and pauses between sends.
 * Recalling from the DSP sends one of four recall commands and holds IsRunningCommand true for
 * three seconds; all four Can* facts read that flag. Construction sets the application wait time
 * to 1000 ms and Dispose restores the default.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using brareTro.Device.Commands;
using brareTro.Device.DspElements;
using brareTro.Infrastructure;
using Microsoft.Win32;

namespace brareTro.Features.Preset
{
	public class Presenter:AbstractPresenter<Model,View>
	{
		const int PollTime = 1000;	// one second between probe attempts
		const int PresetPageSizeBytes = 256;	// max number of bytes we can send
		const int WaitAfterPreset = 3000;	// 3 seconds between preset command and valid response

		/// <summary>
		/// mWait is never signalled here, so the registered wait in OnRecallDsp always ends by its
		/// WaitAfterPreset timeout.
		/// </summary>
		private readonly AutoResetEvent mWait = new AutoResetEvent(false);

		public Presenter()
		{
			Model = new Model();

			SetPollTime();
			IsRunningCommand = new ViewProperty<bool>();
		}

		public ViewProperty<bool> IsRunningCommand { get; private set; }

		public Fact CanStoreDsp
		{
			get { return GetState(); }
		}

		public Fact CanRecallDsp
		{
			get { return GetState(); }
		}
		
		public Fact CanStoreFile
		{
			get { return GetState(); }
		}
		
		public Fact CanRecallFile
		{
			get { return GetState(); }
		}

		static void SetPollTime()
		{
			App.SetWaitTime(PollTime);
		}

		static void ResetPollTime()
		{
			App.SetDefaultWaitTime();
		}

		public override void Dispose()
		{
			ResetPollTime();

			base.Dispose();
		}

		/// <summary>
		/// Each Can* getter builds a new Fact tied to IsRunningCommand whose condition is true only
		/// while no command is running.
		/// </summary>
		private Fact GetState()
		{
			return new Fact(IsRunningCommand, ()=>(!IsRunningCommand.Value));
		}

		private void WaitOver(object sender, bool timeout)
		{
			IsRunningCommand.UpdateValue = false;
		}

		public void OnStoreDsp()
		{
			if (Model.SelectedPreset.Value < 0)
				return;

			DspProcessor dspProcessor = DspProcessor.GetInstance();
			string pData = dspProcessor.SendDspPreset(Model.SelectedPreset.Value, PresetSendType.SendToSocket);

			if (string.IsNullOrEmpty(pData))
				return;

			ProcessPresetData(pData);
		}

		public void OnRecallDsp()
		{
			if (Model.SelectedPreset.Value < 0)
				return;

			IsRunningCommand.UpdateValue = true;

			// Values outside 0 to 3 send no command, but the flag is still set and later cleared
			// by the timeout.
			switch (Model.SelectedPreset.Value)
			{
			case 0:
				CommandBus.Execute(new Preset1RecallCommand());
				break;
			case 1:
				CommandBus.Execute(new Preset2RecallCommand());
				break;
			case 2:
				CommandBus.Execute(new Preset3RecallCommand());
				break;
			case 3:
				CommandBus.Execute(new Preset4RecallCommand());
				break;
			}

			// The one-shot wait runs WaitOver on a thread-pool thread after 3000 ms, which clears
			// IsRunningCommand.
			ThreadPool.RegisterWaitForSingleObject(mWait, WaitOver, null, WaitAfterPreset, true);
		}

		public void OnStoreFile()
		{
			// enabled only while store DSP is enabled; no double check needed

			if (Model.SelectedPreset.Value < 0)
				return;

			DspProcessor dspProcessor = DspProcessor.GetInstance();
			string pData = dspProcessor.SendDspPreset(Model.SelectedPreset.Value, PresetSendType.SendToFile);

			var saveFileDialog = new SaveFileDialog
			                     	{Title = "Save Preset Configuration To File", 
									Filter = "CFG files (*.cfg)|*.CFG|All files (*.cfg)|*.*", 
									FileName = string.Format("preset{0}.cfg", Model.SelectedPreset.Value + 1), 
									DefaultExt = "cfg", 
									InitialDirectory = GetCurrentDirectory()};

			if (saveFileDialog.ShowDialog() == true)
			{
				string filename = saveFileDialog.FileName;

				// The full string is saved with a trailing CRLF, so SendPreset reads it back as
				// exactly one line; the chopped copy goes to presetChopped.txt relative to the
				// process working directory.
				File.WriteAllText(filename, pData + "\r\n");
				WritePresetToFile(pData);
			}
		}

		public void OnRecallFile()
		{
			SendPreset();
		}

		static string GetCurrentDirectory()
		{
			return AppDomain.CurrentDomain.BaseDirectory;
		}

		public void SendPreset()
		{
			if (Model.SelectedPreset.Value < 0)
				return;

			var dlg = new OpenFileDialog {
				Multiselect = false,
				InitialDirectory = GetCurrentDirectory(),
				Filter = "CFG files (*.cfg)|*.CFG|All files (*.cfg)|*.*",
				FileName = string.Format("preset{0}.cfg", Model.SelectedPreset.Value + 1),
				DefaultExt = "cfg"};

			if (dlg.ShowDialog() == true)
			{
				string[] aStrings = File.ReadAllLines(dlg.FileName);

				// Files with zero lines or several lines are ignored without a message.
				if (aStrings.Length != 1)
					return;

				ProcessPresetData(aStrings[0]);
			}
		}

		static int RoundUp(int size, int modulo)
		{
			int numPackets = size / modulo;

			if (size % modulo > 0)
				numPackets++;
			
			return numPackets;
		}

		private static string GetNextFilename()
		{
			return "presetChopped.txt";
		}

		private static void WritePresetToFile(string presetData)
		{
			string filename = GetNextFilename();

			TextWriter tw = new StreamWriter(filename);

			int num = RoundUp(presetData.Length, PresetPageSizeBytes);

			for (int i = 0; i < num; i++)
			{
				int start = i * PresetPageSizeBytes;

				// Each line holds up to 256 characters, so 600 characters become lines of 256, 256
				// and 88.
				tw.WriteLine(presetData.Substring(start, Math.Min(PresetPageSizeBytes, presetData.Length - start)));
			}

			tw.Close();
			tw.Dispose();
		}

		private void ProcessPresetData(string preset)
		{
			using var aWaitHandle = new AutoResetEvent(false);

			// Data shorter than 18 characters, or without "preset" at index 12, is ignored.
			if (preset.Length >= 18 && preset.Substring(12, 6) == "preset")
			{
				int nMax = preset.Length;

				// When the length is not a multiple of 256, the last two characters are dropped;
				// for example, a 1802-character preset is treated as 1800.
				if (nMax % PresetPageSizeBytes != 0)
					nMax -= 2;

				// 1800 characters give 8 pages, sent as 2 packets: five pages, then the remainder
				// of 3.
				int num = RoundUp(nMax, PresetPageSizeBytes);
				int numPackets = RoundUp(num, 5);
				int remainder = num % 5;

				int limit = 5;

				for (int i = 0; i < numPackets; i++)
				{
					int offset = i * 5;

					if (i == numPackets - 1 && remainder > 0)
						limit = remainder;

					StringBuilder msg = new StringBuilder();

					// The header is 9 characters: '3', a two-digit preset number, a three-digit
					// page offset and a three-digit page count; for preset index 0, the second
					// packet above starts 301005003.
					msg.Append("3");
					// Preset number
					msg.Append((Model.SelectedPreset.Value + 1).ToString("00"));
					// Offset
					msg.Append(offset.ToString("000"));
					// Payload length
					msg.Append(limit.ToString("000"));

					// start and length count characters: for the second packet start is 1280 and
					// length 768, trimmed to the 520 characters left.
					int start = i * PresetPageSizeBytes * 5;
					int length = PresetPageSizeBytes * limit;

					// A short final page sends only what remains of the trimmed data.
					string payload = preset.Substring(start, Math.Min(length, nMax - start));

					msg.Append(payload);

					CommandBus.Execute(new PresetCommand(msg.ToString()));
					// The event is never set, so each WaitOne is a fixed 1.2 s pause that blocks
					// the calling thread; the final wait adds 6.5 s.
					aWaitHandle.WaitOne(1200);
				}

				aWaitHandle.WaitOne(6500);
			}
		}
	}
}
