/*
 * Lists the DSP block kinds with fixed numeric codes. It also defines nested records for a DSP
 * configuration: project info holding devices, each device holding coefficients.
 */
using System.Collections.Generic;

namespace brareTro.Device
{
    public enum DSPType
    {
        Ducker = 0,
        Compressor = 1,
        Mixer = 2,
        Router = 3,
        Parametric = 4,
        Sine = 5
    }

    public struct DSP_Config_Info
    {
        public int ctl_image_length;
        public int ctl_image_start;
        public string date_time;
        public List<DSP_Config_Device> devices;
        public string project_name;
        public string signature;
    } ;

    public struct DSP_Config_Device
    {
        public List<DSP_Config_Coefficient> coefficients;
        public string id;
        public string path;
        public string title;
        public string type;
    } ;

    public struct DSP_Config_Coefficient
    {
        /// <summary>
        /// Every coefficient field, including fractBits, offset and signed, is kept as text, so
        /// callers must parse them.
        /// </summary>
        public string fractBits;
        public string mode;
        public string name;
        public string offset;
        public string oid;
        public string signed;
    } ;
}
