/*
 * Presenter for the CobraNet page; it adds nothing to AbstractPresenter.
 */
using brareTro.Infrastructure;

namespace brareTro.Features.CobranetPage
{
    public class Presenter : AbstractPresenter<Model, View>
	{
	}
}
