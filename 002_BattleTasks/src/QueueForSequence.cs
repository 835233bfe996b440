using System.Collections.Generic;
using Protocols;

/// <summary>
/// Hands battle-end notices to the room's onBattleEnd listeners (the battle-over panel) one after
/// another, in the order they came, even when a listener queues another.
/// </summary>
public static class QueueForSequence
{
    static readonly Queue<NtfBattleEnd> s_queue = new Queue<NtfBattleEnd>();
    static bool s_playing;

    public static void Enqueue(NtfBattleEnd notice)
    {
        s_queue.Enqueue(notice);
        if (s_playing)
            return;
        s_playing = true;
        try
        {
            while (s_queue.Count > 0)
            {
                Singleton<BattleRoom>.Instance.onBattleEnd.Invoke(s_queue.Dequeue());
            }
        }
        finally
        {
            s_playing = false;
        }
    }
}
