/*
 * Passes view actions to a Model that it creates itself. OnUpdate asks the model to fetch fresh
 * values, and each On...Set handler tells one data section (Rs485Data, CobraNetData or
 * EthernetData) to apply a single setting.
 */
using brareTro.Infrastructure;

namespace brareTro.Features.SystemPage
{
    public class Presenter : AbstractPresenter<Model, View>
    {
        public Presenter()
        {
            // Every handler below uses Model, so it must be assigned here before any handler can
            // run.
            Model = new Model();
        }

        public void OnUpdate()
        {
            Model.GetUpdateValues();
        }

        public void OnBridgeStatusSet()
        {
            Model.Rs485Data.UpdateBridgeStatus();
        }

        public void OnAddressSet()
        {
            Model.Rs485Data.UpdateAddress();
        }

        public void OnPortModeSet()
        {
            Model.Rs485Data.UpdatePortMode();
        }

        public void OnRemoteMacAddressSet()
        {
            Model.Rs485Data.UpdateMacAddress();
        }

        public void OnCobraNetAddressSet()
        {
            Model.CobraNetData.UpdateIpAddress();
        }

        public void OnEthernetAddressSet()
        {
            Model.EthernetData.UpdateIpAddress();
        }
    }
}
