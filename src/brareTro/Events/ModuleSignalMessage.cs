/*
 * Parses one module's signal readings out of a shared data string. The module's block is found by
 * counting the active lower-numbered modules, and each fixed field position is shifted by that
 * offset. Each field is read as a length-two integer. Input pre/post values become dB levels.
 * Output current and voltage values are widened with two bits from HighBits and then divided, so
 * HighBits must be read first. ZeroModule resets every reading.
 */
using brareTro.Infrastructure;
using brareTro.Model;

namespace brareTro.Events
{
	public class ModuleSignalMessage : ParseBase
	{
		/// <summary>
		/// CurrentModule is set before Calculate because CalculateOffset switches on it.
		/// </summary>
		public ModuleSignalMessage(string data, Module module, ActiveModules activeModules)
		{
			CurrentModule = module;
			Calculate(data, CalculateOffset(activeModules));
		}

		public Module CurrentModule { get; private set; }

		public double Input1_PreSignal { get; private set; }

		public double Input1_PostSignal { get; private set; }

		public double Input2_PreSignal { get; private set; }

		public double Input2_PostSignal { get; private set; }

		public int HighBits { get; private set; }

		public double Output1_Current { get; private set; }

		public double Output1_Voltage { get; private set; }

		public double Output2_Current { get; private set; }

		public double Output2_Voltage { get; private set; }

		private void Calculate(string data, int offset)
		{
			var input1PreSignalPos = CreatePosition(input1_Pre, 2, offset);
			var input1PostSignalPos = CreatePosition(input1_Post, 2, offset);
			var input2PreSignalPos = CreatePosition(input2_Pre, 2, offset);
			var input2PostSignalPos = CreatePosition(input2_Post, 2, offset);
			var highBitsPos = CreatePosition(highBits, 2, offset);
			var output1CurrentPos = CreatePosition(output1_Current, 2, offset);
			var output1VoltagePos = CreatePosition(output1_Voltage, 2, offset);
			var output2CurrentPos = CreatePosition(output2_Current, 2, offset);
			var output2VoltagePos = CreatePosition(output2_Voltage, 2, offset);

			Input1_PreSignal = CalculatePreSignal(GetInteger(data, input1PreSignalPos));
			Input1_PostSignal = CalculatePostSignal(GetInteger(data, input1PostSignalPos));
			Input2_PreSignal = CalculatePreSignal(GetInteger(data, input2PreSignalPos));
			Input2_PostSignal = CalculatePostSignal(GetInteger(data, input2PostSignalPos));
			// HighBits must be assigned before the four output calculations, since CalculateOutput
			// reads this property.
			HighBits = GetInteger(data, highBitsPos);
			Output1_Current = CalculateOutput(GetInteger(data, output1CurrentPos), OC1, OC1_Shift);
			Output1_Voltage = CalculateOutput(GetInteger(data, output1VoltagePos), OV1, OV1_Shift);
			Output2_Current = CalculateOutput(GetInteger(data, output2CurrentPos), OC2, OC2_Shift);
			Output2_Voltage = CalculateOutput(GetInteger(data, output2VoltagePos), OV2, OV2_Shift);
		}

		private DataPosition CreatePosition(int position, int length, int offset)
		{
			return new DataPosition(position + offset, length);
		}

		/// <summary>
		/// Each active lower-numbered module adds one block of 0x12. For example, Module3 with only
		/// Module2 active gets 0x12, and 0x24 if Module1 is also active. An unlisted module gets 0.
		/// </summary>
		private int CalculateOffset(ActiveModules activeModules)
		{
			switch (CurrentModule)
			{
				case Module.Module1:
					return 0;
				case Module.Module2:
					var offset = 0;

					if (activeModules.Module1)
						offset += moduleOffset;

					return offset;
				case Module.Module3:
					offset = 0;

					if (activeModules.Module1)
						offset += moduleOffset;

					if (activeModules.Module2)
						offset += moduleOffset;

					return offset;
				case Module.Module4:
					offset = 0;

					if (activeModules.Module1)
						offset += moduleOffset;

					if (activeModules.Module2)
						offset += moduleOffset;

					if (activeModules.Module3)
						offset += moduleOffset;

					return offset;
			}

			return 0;
		}

		#region PreSignal/PostSignal[dB]

		private int PRE_ATTN_LWR_LIMIT = 0x40;

		/// <summary>
		/// The scale is 0.25 dB per step from the lower limit: raw 0x40 (64) gives -24 dB and raw
		/// 128 gives -8 dB.
		/// </summary>
		private double CalculatePreSignal(int rawValue)
		{
			return (rawValue - PRE_ATTN_LWR_LIMIT) * 0.25 - 24;
		}

		private double CalculatePostSignal(int rawValue)
		{
			// The scale is 0.25 dB per step: raw 0 gives -40 dB and raw 160 gives 0 dB.
			return (rawValue * 0.25) - 40;
		}

		#endregion PreSignal/PostSignal[dB]

		#region Output[A & V]

		/// <summary>
		/// Each mask picks a different pair of bits in HighBits, and its paired shift moves that
		/// pair to bits 8 and 9 above the raw value.
		/// </summary>
		private byte OC1 = 0x0003;

		private int OC1_Shift = 8;

		private byte OC2 = 0x000C;

		private int OC2_Shift = 6;

		private byte OV1 = 0x0030;

		private int OV1_Shift = 4;

		private byte OV2 = 0x00C0;

		private int OV2_Shift = 2;

		/// <summary>
		/// The result is a 10-bit value divided with integer division, so it is always whole. For
		/// example, HighBits 0x01 with OC1 gives 256; OR with raw 82 gives 338; 338/41 gives 8.
		/// </summary>
		private double CalculateOutput(int rawValue, byte mask, int shift)
		{
			var highBit = HighBits & mask;
			highBit <<= shift;
			rawValue |= highBit;
			rawValue /= OUT_VOLT_CUR_DIVISOR;
			return rawValue;
		}

		private int OUT_VOLT_CUR_DIVISOR = 41;

		#endregion Output[A & V]

		/// <summary>
		/// Clears the readings but keeps CurrentModule.
		/// </summary>
		public void ZeroModule()
		{
			Input1_PreSignal = 0;
			Input1_PostSignal = 0;
			Input2_PreSignal = 0;
			Input2_PostSignal = 0;
			HighBits = 0;
			Output1_Current = 0;
			Output1_Voltage = 0;
			Output2_Current = 0;
			Output2_Voltage = 0;
		}

		/// <summary>
		/// The shift applied to field positions for each active lower-numbered module.
		/// </summary>
		private int moduleOffset = 0x12;

		private int input1_Pre = 0x02;

		private int input1_Post = 0x04;

		private int input2_Pre = 0x06;

		private int input2_Post = 0x08;

		private int highBits = 0x12;

		private int output1_Current = 0x0A;

		private int output1_Voltage = 0x0E;

		private int output2_Current = 0x0C;

		private int output2_Voltage = 0x10;
	}
}
