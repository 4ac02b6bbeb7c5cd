using brareTro.Model;

namespace brareTro.Events
{
    /// <summary>
    /// Provides information for the attenuation update.
    /// </summary>
    public class AttenuationMessage
    {
        /// <summary>
        /// Gets or sets the module that this is relevant to.
        /// </summary>
        /// <value>The current module.</value>
        public virtual Module CurrentModule { get; set; }

        /// <summary>
        /// Gets or sets the channel that this is relevant to.
        /// </summary>
        /// <value>The channel.</value>
        public virtual int Channel { get; set; }

        /// <summary>
        /// Gets or sets the decible.
        /// </summary>
        /// <value>The decible.</value>
        public virtual double Decible { get; set; }

        /// <summary>
        /// Gets or sets the raw value.
        /// </summary>
        /// <value>The raw value.</value>
        public virtual int RawValue { get; set; }
    }
}
