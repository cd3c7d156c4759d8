/*
 * Pages Menu can navigate to; each MenuButton holds one as Page.
 */
namespace FenreVo.Views
{
	public enum PageType
	{
		Home = 0,
		Guide = 1,
		SessionList = 2,
		Session = 3,
		Settings = 4,
	}
}
