namespace brareTro.Events
{
	/// <summary>
	/// Command number with a string payload.
	/// </summary>
	public class AuxillaryMessage
	{
		public virtual int Command { get; set; }

		public virtual string Data { get; set; }
	}
}
