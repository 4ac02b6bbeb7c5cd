namespace brareTro.Development
{
    public enum Dsp_Elements
    {
        DUCKER,
        COMPRESSOR,
        MIXER,
        ROUTER,
        PAREQ,
        SINE,
        CN_TX,
        CN_RX,
        CN_STAT,
        RS485
    } ;

    // *** Define the global device constants that are no longer defined by the project
    public struct dsp_var
    {
        /// <summary>
        /// Values are held as fixed-point integers because the 56K processor has no floating-point
        /// support.
        /// </summary>
        public int val; // <-- DSP-format value. Doubles and Floats not supported on 56K.
        public int fract; // <-- DSP coefficient format. Q.fract
        public int sign; // <-- sign 1 for signed or 0 for unsigned
        public string mode; // <-- DSP offset mode
        public int offset; // <-- Value for DSP offset mode
    } ;

    public struct meter_var
    {
        public int val;
        public short frac;
        public short sign;
        public string mode;
        public int offset;
    } ;

    public struct par_eq
    {
        public dsp_var a;
        public dsp_var b;
        public dsp_var hold_count;
        public dsp_var minus_one;
        public dsp_var g;
        public dsp_var ramp;
        public dsp_var clip;
    } ;

    public struct filter
    {
        /// <summary>
        /// Field order follows the register layout, so the order must not be changed.
        /// </summary>
        public dsp_var a_1; // B registers are reversed because of the way DCA places variable addresses

        public dsp_var a_2;
        public dsp_var b_1;
        public dsp_var b_2;
        public dsp_var k;
        public dsp_var ramp;
        public dsp_var c_1;
        public dsp_var c_2;
        public dsp_var clip;
        public dsp_var hold_count;
    } ;

    public struct generator_t
    {
        public dsp_var omega;
        public dsp_var gain;
    } ;
}
