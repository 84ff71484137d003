/*
 * Lets components pause and resume their timed waits by group through static flags that every
 * instance shares. Each instance's processGroup picks the flag that isPausing reads. Each _sync
 * overload starts a coroutine that idles in fixed-update steps while its group is paused, then
 * adds Time.deltaTime once per unpaused step until the wait time is reached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//### System에서 사용할 Component 만들 땐, 이거 쓰자

/// <summary>
/// 기본 몬오BH 생성
/// </summary>
public class TAMonoBehaviour : MonoBehaviour
{

    public enum eGroup {

        Player = 0,
        Enemy,
        Timer

    }
    
    private const int c_ProcessGroupNum = 4; // 0:Player, 1:Enemy, 2:TimerEffect
    
    /// <summary>
    /// Indexed by group number, so an int outside 0 to 3 throws IndexOutOfRangeException. The
    /// parameterless Pause and Continue also set index 3, which no eGroup value names.
    /// </summary>
    private static bool[] s_Pause = new bool[c_ProcessGroupNum];


    /// <summary>
    /// Defaults to 0, which is Player.
    /// </summary>
    private int m_ProcessGroup;

    


    public static void Pause()
    {
        for (int i = 0; i < c_ProcessGroupNum; i++)
        {
            Pause(i);
        }
    }

    public static void Pause(eGroup p_nProcessGroup)
    {
        Pause((int)p_nProcessGroup);
    }
    public static void Pause(int p_nProcessGroup)
    {
        s_Pause[p_nProcessGroup] = true;
    }

    public static void Continue()
    {
        for (int i = 0; i < c_ProcessGroupNum; i++)
        {
            Continue(i);
        }
    }
    public static void Continue(eGroup p_nProcessGroup)
    {
        Continue((int)p_nProcessGroup);
    }
    public static void Continue(int p_nProcessGroup)
    {
        s_Pause[p_nProcessGroup] = false;
    }


    public eGroup processGroup
    {
        get
        {
            return (eGroup) m_ProcessGroup;
        }
        set
        {
            m_ProcessGroup = (int) value;
        }
    }

    public bool isPausing
    {
        get
        {
            return s_Pause[m_ProcessGroup];
        }
    }

    public Coroutine _sync(float p_fWaitSeconds, eGroup p_ProcessGroup)
    {
        return StartCoroutine(PauseRoutine(p_fWaitSeconds, (int)p_ProcessGroup));
    }
    public Coroutine _sync(float p_fWaitSeconds)
    {
        return StartCoroutine(PauseRoutine(p_fWaitSeconds, m_ProcessGroup));
    }
    public Coroutine _sync()
    {
        // With a wait of 0, the coroutine ends after the first unpaused fixed step, because any
        // time added is at least 0.
        return StartCoroutine(PauseRoutine(0, m_ProcessGroup));
    }

    private IEnumerator PauseRoutine(float p_fWaitSeconds, int p_ProcessGroup)
    {
        float a_fWaitingTime = 0f;
        while (true) //sync만 실행하는 loop
        {

            //pause면 계속 루프
            while (s_Pause[p_ProcessGroup])
            {
                yield return new WaitForFixedUpdate();
            }


            yield return new WaitForFixedUpdate();

            a_fWaitingTime += Time.deltaTime;

            // If each step adds 0.02 and the wait is 0.1, the coroutine ends after 5 unpaused
            // steps.
            if (a_fWaitingTime >= p_fWaitSeconds)
            {
                yield break;
            }

        } //end while
    }
}
