/*
 * Queues achievement unlocks and plays their unlock displays one after another. A lazily created
 * instance that persists across scenes owns the queue. Unlock waits out an optional delay and then
 * enqueues. The QueueUpdate loop started in Awake takes one entry at a time and waits for its
 * ShowUnlockAnimation, and with it the Achievement's SetAndShow coroutine, to finish before taking
 * the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementMgr : MonoBehaviour 
{
    /// <summary>
    /// AddComponent runs Awake at once, so the queue and its loop exist before the new instance is
    /// returned.
    /// </summary>
    public static AchievementMgr controller
    {
        get
        {
            if (_aMgr == null)
            {
                GameObject go = new GameObject("[AchievementMgr]");
                DontDestroyOnLoad(go);
                _aMgr = go.AddComponent<AchievementMgr>();
            }
            return _aMgr;
        }
    }
    
    private Queue<AchievementsV0> aQueue;
    private static AchievementMgr _aMgr;
    private float tempDelay = -1.0f;

    public void UnlockAchievement(AchievementsV0 achievement, float delay)
    {
        // The delay is shared: the unlock reads it as it starts, then it is cleared so a later
        // plain unlock does not wait.
        tempDelay = delay;
        UnlockAchievement(achievement);
        tempDelay = -1.0f;
    }

    public void UnlockAchievement(AchievementsV0 achievement)
    {
        StartCoroutine(Unlock(achievement));
    }

    private IEnumerator Unlock(AchievementsV0 a)
    {
        yield return StartCoroutine(controller.WaitForTimeSeconds(tempDelay));
        tempDelay = -1.0f;
        aQueue.Enqueue(a);
    }

    void Awake()
    {
        aQueue = new Queue<AchievementsV0>();
        StartCoroutine(QueueUpdate());
    }

    private IEnumerator QueueUpdate()
    {
        while (true)
        {
            if (aQueue.Count > 0)
            {
                // Yielding the nested coroutine holds this loop until that display finishes, so
                // queued displays play one at a time.
                yield return StartCoroutine("ShowUnlockAnimation", aQueue.Dequeue());
            }
            else
                yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator ShowUnlockAnimation(AchievementsV0 a)
    {

        Achievement achievementC = Instantiate(Registry.achievementGUI) as Achievement;

        Transform achT = achievementC.transform;
        DontDestroyOnLoad(achT.gameObject);

        achT.parent = GameObject.Find("UI Root").transform;
        achT.localScale = Vector3.one;
        achT.localPosition = Vector3.zero;
        achT.localRotation = Quaternion.identity;
        
        yield return achievementC.StartCoroutine("SetAndShow", a);
    }

    /// <summary>
    /// The wait measures wall-clock UTC time, so Time.timeScale does not stretch it; a zero or
    /// negative delay ends without waiting a frame.
    /// </summary>
    public IEnumerator WaitForTimeSeconds(double delay)
    {
        DateTime startTime = DateTime.UtcNow;
        DateTime targetTime = startTime.AddSeconds(delay);
        while (DateTime.UtcNow.CompareTo(targetTime) < 0)
            yield return new WaitForEndOfFrame();
    }

}
