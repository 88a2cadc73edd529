/*
 * Queues analytics events and sends them as GameAnalytics design events in one batch when a level
 * loads or Sync is called. The singleton is built on first access on a non-editable GameObject
 * that survives scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameAnalyticsManager : MonoBehaviour {

   private AnalyticsEvent currentEvent;
   private Queue<AnalyticsEvent> eventsQueue = new Queue<AnalyticsEvent>();

   private static GameAnalyticsManager _instance = null;
   public static GameAnalyticsManager instance {
      get {
         if (_instance == null) {
            GameObject obj = new GameObject("[GameAnalyticsManager]");
            DontDestroyOnLoad(obj);
            obj.hideFlags = HideFlags.NotEditable;
            _instance = obj.AddComponent<GameAnalyticsManager>();
         }
         return _instance;
      }

   }

   void OnLevelWasLoaded(int levelID) {
      Sync();
   }

   public void LogEvent(AnalyticsEvent eventToLog) {
      eventsQueue.Enqueue(eventToLog);
   }

   public void Sync() {
      while (eventsQueue.Count > 0) {
         try {
            currentEvent = eventsQueue.Dequeue();
            // Events with no name are dropped. The try/catch around each event means one failed
            // send does not stop the rest of the queue from draining.
            if (string.IsNullOrEmpty(currentEvent.name)) {
               continue;
            }

            // A non-null value is sent cast to float.
            if (currentEvent.value != null) {
               GA.API.Design.NewEvent(currentEvent.name, (float)currentEvent.value);
            } else {
               GA.API.Design.NewEvent(currentEvent.name);
            }
         } catch {
         }
      }
   }
}
