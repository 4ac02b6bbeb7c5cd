/*
 * Pairs a Module with a Temperature reading held as a double.
 */
using brareTro.Model;

namespace brareTro.Events
{
    public class ModuleTemperatureMessage
    {
        public virtual Module Module { get; set; }
        public virtual double Temperature { get; set; }
    }
}
