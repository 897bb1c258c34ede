/*
 * Declares callback signatures for entry list changes and schedule control registration.
 */
namespace jalletia
{
	#region Delegates
	internal delegate void EntryListChangedHandler();

	internal delegate void ScheduleControlRegisteredEventHandler(Janus.Windows.Schedule.Schedule schedule);
	#endregion

}
