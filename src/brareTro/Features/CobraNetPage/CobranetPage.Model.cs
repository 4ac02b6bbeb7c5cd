/*
 * CobraNet page model. Bundle numbers up to 4 are raised by one for the backend, and anything
 * larger becomes 0; for example, 0→1, 4→5, 5→0.
 */
using brareTro.Features.SystemPage;

namespace brareTro.Features.CobranetPage
{
    public class Model
    {
        #region Static Methods

        public static int AdjustBundleNumberValueToBackend(int value)
        {
            return value <= 4 ? ++value : 0;
        }

        #endregion

        #region Properties

        public CobraNetDataView Data { get; private set; }

        #endregion
    }
}
