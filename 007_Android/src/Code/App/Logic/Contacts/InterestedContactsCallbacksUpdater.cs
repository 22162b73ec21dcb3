/*
 * Keeps a singleton registry of IInterestedContactsOperations listeners and fans out full-state
 * results or failures to each of them on a Java thread pool. Each Update_ call builds a fixed pool
 * with one thread per registered callback and submits one runnable per list index. It then calls
 * Shutdown, which stops new submissions but lets queued tasks finish without waiting for them. A
 * runnable holds only its arguments and an index. When it runs, it reaches the shared list through
 * GetInstance and calls the callback at that index. An exception thrown by one callback is
 * swallowed inside its own runnable, so the other callbacks still run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Java.Util.Concurrent;
using Android.OS;
using WelvaFen.Helpers;
using Java.Lang;
using SharedCommuncationObjects;
using DataObjects.DataBaseObjects;

namespace WelvaFen.Logics.Contacts
{
    public class InterestedContactsCallbacksUpdater
    {
        /// <summary>
        /// The position of each listener in this list is the index passed to the runnables.
        /// </summary>
        List<IInterestedContactsOperations> m_InteresedContactsCallbacksList = new List<IInterestedContactsOperations>();
        Context m_Context;

        public InterestedContactsCallbacksUpdater(Context context)
        {
            m_Context = context;
        }

        static string TAG = "InterestedContactsCallbacksUpdater";
        static InterestedContactsCallbacksUpdater _instance = null;


        /// <summary>
        /// Lazy singleton: the context from the first call is kept, and contexts passed on later
        /// calls are ignored.
        /// </summary>
        public static InterestedContactsCallbacksUpdater GetInstance(Context context)
        {
            if (_instance == null)
            {
                _instance = new InterestedContactsCallbacksUpdater(context);
            }

            return _instance;
        }

        public void AddInterestedContactsCallback(IInterestedContactsOperations interesedContactsCallback)
        {
            Logger.i(TAG, "AddInterestedContactsCallback Started");

            // Interface references are compared by reference, so the same object is never
            // registered twice. A duplicate returns early without logging Finished.
            for (int i = 0; i < m_InteresedContactsCallbacksList.Count; i++)
            {
                if (m_InteresedContactsCallbacksList[i] == interesedContactsCallback)
                {
                    return;
                }
            }

            m_InteresedContactsCallbacksList.Add(interesedContactsCallback);
            Logger.i(TAG, "AddInterestedContactsCallback Finished");
        }

        public void RemoveInterestedContactsCallback(IInterestedContactsOperations interesedContactsCallback)
        {
            Logger.i(TAG, "RemoveInterestedContactsCallback Started");

            // Only the first matching reference is removed, and an unregistered callback is
            // ignored.
            for (int i = 0; i < m_InteresedContactsCallbacksList.Count; i++)
            {
                if (m_InteresedContactsCallbacksList[i] == interesedContactsCallback)
                {
                    m_InteresedContactsCallbacksList.Remove(interesedContactsCallback);
                    return;
                }
            }

            Logger.i(TAG, "RemoveInterestedContactsCallback Finished");
        }

        public void Update_ReceivedFullStates(Context context, List<ContactFullStateModel> fullContactFullStateModelList, List<DataObjects.DataBaseObjects.State> fullStatesList)
        {
            Logger.i(TAG, "Update_ReceivedFullStates Started");

            if ((m_InteresedContactsCallbacksList != null) && (m_InteresedContactsCallbacksList.Count != 0))
            {
                // A pool size equal to the listener count lets every callback run on its own
                // thread at the same time.
                IExecutorService threadPool = Executors.NewFixedThreadPool(m_InteresedContactsCallbacksList.Count);

                for (int i = 0; i < m_InteresedContactsCallbacksList.Count; i++)
                {
                    // The runnable gets the index rather than the callback, so the lookup happens
                    // when the task runs.
                    ReceivedFullStatesExecutorRunnable receivedFullStatesExecutorRunnable = new ReceivedFullStatesExecutorRunnable(context, fullContactFullStateModelList, fullStatesList, i);
                    threadPool.Execute(receivedFullStatesExecutorRunnable);
                }

                threadPool.Shutdown();
            }

            Logger.i(TAG, "Update_ReceivedFullStates Finished");
        }

        public void Update_FailedToReceiveFullStates(Context context, List<string> phoneNumbers)
        {
            Logger.i(TAG, "Update_FailedToReceiveFullStates Started");

            if ((m_InteresedContactsCallbacksList != null) && (m_InteresedContactsCallbacksList.Count != 0))
            {
                IExecutorService threadPool = Executors.NewFixedThreadPool(m_InteresedContactsCallbacksList.Count);

                for (int i = 0; i < m_InteresedContactsCallbacksList.Count; i++)
                {
                    FailedToReceiveFullStatesExecutorRunnable updateExecutorRunnable = new FailedToReceiveFullStatesExecutorRunnable(context, phoneNumbers, i);
                    threadPool.Execute(updateExecutorRunnable);
                }

                threadPool.Shutdown();
            }

            Logger.i(TAG, "Update_FailedToReceiveFullStates Finished");
        }

        /// <summary>
        /// Implementing IRunnable on a Java.Lang.Object is what lets the Java executor accept this
        /// class.
        /// </summary>
        class ReceivedFullStatesExecutorRunnable : Java.Lang.Object, IRunnable
        {
            Context m_Context;
            List<ContactFullStateModel> m_FullContactFullStateModelList;
            List<DataObjects.DataBaseObjects.State> m_FullStatesList;
            int m_Index;

            public ReceivedFullStatesExecutorRunnable(Context context, List<ContactFullStateModel> fullContactFullStateModelList, List<DataObjects.DataBaseObjects.State> fullStatesList, int index)
            {
                m_Context = context;
                m_FullContactFullStateModelList = fullContactFullStateModelList;	
                m_FullStatesList = fullStatesList;
                m_Index = index;
            }

            public void Run()
            {
                // The singleton from GetInstance supplies the callback list, not the instance that
                // queued the task.
                GetInstance(m_Context).ReceivedFullStatesExecutorRunnable_Run(m_FullContactFullStateModelList, m_FullStatesList, m_Index);
            }
        }

        class FailedToReceiveFullStatesExecutorRunnable : Java.Lang.Object, IRunnable
        {
            Context m_Context;
            List<string> m_PhoneNumbers;
            int m_Index;


            public FailedToReceiveFullStatesExecutorRunnable(Context context, List<string> phonenumbers, int index)
            {
                m_Context = context;
                m_PhoneNumbers = phonenumbers;
                m_Index = index;
            }

            public void Run()
            {
                GetInstance(m_Context).FailedToReceiveFullStatesExecutorRunnable_Run(m_PhoneNumbers, m_Index);
            }
        }

        //to execute inside runnables
        void ReceivedFullStatesExecutorRunnable_Run(List<ContactFullStateModel> fullContactFullStateModelList, List<DataObjects.DataBaseObjects.State> fullStatesList, int index)
        {
            Logger.i(TAG, "ReceivedFullStatesExecutorRunnable_Run Started");

            try
            {
                // The model list and the raw State list go to two overloads of
                // ReceivedContactsFullStatesList, and a null list is skipped.
                // SetWelvaFenContactUpdatedState passes null for the State list.
                if (fullContactFullStateModelList != null)
                {
                    m_InteresedContactsCallbacksList[index].ReceivedContactsFullStatesList(fullContactFullStateModelList);
                }

                if (fullStatesList != null)
                {
                    m_InteresedContactsCallbacksList[index].ReceivedContactsFullStatesList(fullStatesList);
                }
            }
            catch
            {
            }

            Logger.i(TAG, "ReceivedFullStatesExecutorRunnable_Run Finished");
        }

        void FailedToReceiveFullStatesExecutorRunnable_Run(List<string> phoneNumbers, int index)
        {
            Logger.i(TAG, "FailedToReceiveFullStatesExecutorRunnable_Run Started");

            try
            {
                // The same requested phone numbers are passed to every listener.
                m_InteresedContactsCallbacksList[index].FailedToReceiveFullStates(phoneNumbers);
            }
            catch
            {
            }

            Logger.i(TAG, "FailedToReceiveFullStatesExecutorRunnable_Run Finished");
        }
    }
}
