/*
 * Carries one set of power-supply readings: a temperature and three voltages.
 */
namespace brareTro.Events
{
  public class PowerSupplyMessage
  {
    public virtual double Temperature { get; set; }

    public virtual double FiveVolt { get; set; }

    public virtual double FifteenVolt { get; set; }

    public virtual double Vcc { get; set; }
  }
}
