/*
 * Code-behind for the matrix router view: the constructor only loads the view's XAML layout and
 * adds no logic.
 */
using System.Diagnostics.CodeAnalysis;
using brareTro.Properties;

namespace brareTro.Features.MatrixRouter
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1601:PartialElementsMustBeDocumented", Justification = "Reviewed. Suppression is OK here.")]
    public partial class View
    {
        public View()
        {
            InitializeComponent();
        }
    }
}
