/*
 * Install lifecycle of an app; the start button works only in Ready.
 */
namespace FenreVo
{
	public enum InstallState
	{
		None = 0,
		Installing = 1,
		Ready = 2,
	}
}
