/*
 * Base for data views tied to one Module; the protected constructor fixes the module, which can be
 * read afterwards but never reassigned.
 */
using brareTro.Events;
using brareTro.Device.Commands;
using brareTro.Device.DspElements;
using brareTro.Model;

namespace brareTro.Infrastructure
{
    public abstract class AbstractDataViewBase
    {
        protected AbstractDataViewBase(Module module)
        {
            CurrentModule = module;
        }

        public Module CurrentModule { get; private set; }
    }
}
