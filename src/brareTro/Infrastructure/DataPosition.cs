/*
 * Holds a start index and a length, both set once at construction and read-only afterwards.
 */
namespace brareTro.Infrastructure {
	public class DataPosition {
		public DataPosition (int startIndex, int length)
		{
			StartIndex = startIndex;
			Length = length;
		}

		public int StartIndex { get; private set; }

		public int Length { get; private set; }
	}
}
