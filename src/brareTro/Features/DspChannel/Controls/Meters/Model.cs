/*
 * Declares the meters model, a class with no members.
 */
namespace brareTro.Features.DspChannel.Controls.Meters
{
    public class Model
    {
    }
}
