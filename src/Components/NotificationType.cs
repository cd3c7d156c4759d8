/*
 * Kinds of notification, numbered from zero to five.
 */
namespace FenreVo.Components
{
	public enum NotificationType
	{
		Info = 0,
		Warning = 1,
		Error = 2,
		Progress = 3,
		Download = 4,
		Check = 5,
	}
}
