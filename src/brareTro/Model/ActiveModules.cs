/*
 * Decodes the top four bits of a module value into four flags, from bit 128 for Module1 down to
 * bit 16 for Module4, and counts how many are set. Lower bits are ignored.
 */
namespace brareTro.Model {
	public class ActiveModules {
		public ActiveModules(int moduleValue)
		{
			Module1 = (mModule1 & moduleValue) != 0;
			Module2 = (mModule2 & moduleValue) != 0;
			Module3 = (mModule3 & moduleValue) != 0;
			Module4 = (mModule4 & moduleValue) != 0;
		}

		public virtual bool Module1 { get; private set; }

		public virtual bool Module2 { get; private set; }

		public virtual bool Module3 { get; private set; }

		public virtual bool Module4 { get; private set; }


		/// <summary>
		/// For example, 160 (128 + 32) sets Module1 and Module3, so this returns 2.
		/// </summary>
		public int GetTotalActiveModules()
		{
			var totalModules = 0;

			if (Module1) {
				totalModules++;
			}

			if (Module2) {
				totalModules++;
			}

			if (Module3) {
				totalModules++;
			}

			if (Module4) {
				totalModules++;
			}

			return totalModules;
		}

		const byte mModule1 = 128;
		const byte mModule2 = 64;
		const byte mModule3 = 32;
		const byte mModule4 = 16;
	}
}
