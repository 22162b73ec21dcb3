/*
 * Reports the progress of an asynchronous package update as analytics events, all filed under the
 * category "AsyncPackageUpdate". Each static method writes a start log line, hands one event to
 * the inherited SendEvent with all three custom dimensions set to None and null, then writes a
 * finish log line. Nothing is initialized or stored here, so the class depends on whatever state
 * Analytics_Base already holds.
 */
using WelvaFen.Helpers;

namespace WelvaFen.Analytics
{
    public class Analytics_Async_Package_Update : Analytics_Base
    {
        public const string TAG = "Analytics_Async_Package_Update";

        public const string ASYNC_PACKAGE_UPDATE_NAME = "AsyncPackageUpdate";

        /// <summary>
        /// The stage number is folded into the action text, so stage 3 is sent as "stage started:
        /// 3" with the fixed label "AsyncActionStage_Start". Zero or negative stages pass through
        /// unchanged.
        /// </summary>
        public static void AsyncActionStage_Started(int stage)
        {
            Logger.i(TAG, "AsyncActionStage_Start Started");

            SendEvent(ASYNC_PACKAGE_UPDATE_NAME, "stage started: " + stage, "AsyncActionStage_Start", AnalyticsCustomDimension.None, null, AnalyticsCustomDimension.None, null, AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "AsyncActionStage_Start Finished");
        }

        public static void AsyncActionStage_Finished(int stage)
        {
            Logger.i(TAG, "AsyncActionStage_Finish Started");

            SendEvent(ASYNC_PACKAGE_UPDATE_NAME, "stage finished: " + stage, "AsyncActionStage_Finish", AnalyticsCustomDimension.None, null, AnalyticsCustomDimension.None, null, AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "AsyncActionStage_Finish Finished");
        }

        /// <summary>
        /// The whole-update events carry no number and a null label, unlike the stage events, so
        /// only their action text tells them apart.
        /// </summary>
        public static void AsyncPackageUpdate_Started()
        {
            Logger.i(TAG, "AsyncPackageUpdateStarted Started");

            SendEvent(ASYNC_PACKAGE_UPDATE_NAME, "AsyncPackageUpdate_Started", null, AnalyticsCustomDimension.None, null, AnalyticsCustomDimension.None, null, AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "AsyncPackageUpdateStarted Finished");
        }

        public static void AsyncPackageUpdate_Finished()
        {
            Logger.i(TAG, "AsyncPackageUpdateFinished Started");

            SendEvent(ASYNC_PACKAGE_UPDATE_NAME, "AsyncPackageUpdate_Finished", null, AnalyticsCustomDimension.None, null, AnalyticsCustomDimension.None, null, AnalyticsCustomDimension.None, null);

            Logger.i(TAG, "AsyncPackageUpdateFinished Finished");
        }
    }
}
