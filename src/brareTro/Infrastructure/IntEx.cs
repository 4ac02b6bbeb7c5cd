/*
 * Converts an int to bool where only 1 is true; 0, 2 and -1 are false.
 */
namespace brareTro.Infrastructure
{
    public static class IntEx
    {
        public static bool ToBool(this int i)
        {
            if (i == 1) return true;
            return false;
        }
    }
}
