/*
 * Carries the status of one Module as plain integer properties, most in pairs numbered 1 and 2,
 * plus a single Bridged value; every member is virtual.
 */
using brareTro.Model;

namespace brareTro.Events
{
    public class ModuleStatusMessage
    {
        public virtual Module MessageModule { get; set; }
        public virtual int DC1 { get; set; }
        public virtual int DC2 { get; set; }
        public virtual int Clip1 { get; set; }
        public virtual int Clip2 { get; set; }
        public virtual int SC1 { get; set; }
        public virtual int SC2 { get; set; }
        public virtual int HPF1 { get; set; }
        public virtual int HPF2 { get; set; }
        public virtual int Mute1 { get; set; }
        public virtual int Mute2 { get; set; }
        public virtual int Bridged { get; set; }
    }
}
