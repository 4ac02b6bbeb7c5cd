using brareTro.Infrastructure;

namespace brareTro.Features.CobranetPage
{
    // Interaction logic for View.xaml
    public partial class View
	{
		/// <summary>
		/// Exposes the presenter created in the constructor so the hosting window can reach it.
		/// </summary>
		public Presenter Presenter { get { return mPresenter; } }
		private readonly Presenter mPresenter;

        public ViewConfig ViewConfig { get; private set; }

		/// <summary>
		/// The grid binds to the model's Data while the view itself binds to the model, so the
		/// title and grid share one presenter.
		/// </summary>
		public View()
		{
			InitializeComponent();
			
			// Create instance of presenter.
			mPresenter = new Presenter();

			// Set the data grid context to the model.
			MainGrid.DataContext = mPresenter.Model.Data;
			
			// Set this view's title.
			DataContext = mPresenter.Model;
		}
	}
}
