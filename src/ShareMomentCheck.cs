/*
 * Detects a sudden loss of balls by keeping the last inFrames + delayFrames ball counts in a ring
 * buffer. Init must run first to size the buffer from settings. Update is then fed one count per
 * call, and ShouldCaptureScreen reads the result.
 */
using DravoviaServerObjects;

public class ShareMomentCheck
{
    private int[] m_ballsHistory;
    private int m_index;
    private int m_ballsLost;
    private int m_numBallsTrigger;
    private int m_delayFrames;
    private bool m_enoughData;

    public ShareMomentCheck() { }

    public void Init()
    {
        DravoviaGameSettings gameSettings = DravoviaGameSettingsManager.Instance.GetGameSettings();

        m_delayFrames = gameSettings.shareMomentSettings.delayFrames;
        m_numBallsTrigger = gameSettings.shareMomentSettings.lostBalls;

        int inFrames = gameSettings.shareMomentSettings.inFrames;
        m_ballsHistory = new int[inFrames + m_delayFrames];
        m_ballsLost = 0;
    }

    public void Update(int numBalls)
    {
        if (m_ballsHistory.Length <= 0)
        {
            return;
        }

        int writtenIndex = m_index;
        m_ballsHistory[writtenIndex] = numBalls;
        m_index++;

        // once the history wraps around we have a full window of samples
        if (m_index == m_ballsHistory.Length)
        {
            m_index = 0;
            m_enoughData = true;
        }

        if (!m_enoughData)
        {
            m_ballsLost = 0;
            return;
        }

        // With inFrames 30 and delayFrames 10 the buffer holds 40 counts. The loss is the oldest
        // count, from 39 calls ago, minus the count from 10 calls ago, and a capture needs it to
        // exceed lostBalls.
        int delayedIndex = writtenIndex - m_delayFrames;
        if (delayedIndex < 0)
        {
            delayedIndex += m_ballsHistory.Length;
        }

        // m_index now points at the oldest sample
        m_ballsLost = m_ballsHistory[m_index] - m_ballsHistory[delayedIndex];
    }

    public bool ShouldCaptureScreen()
    {
        return m_ballsLost > m_numBallsTrigger;
    }
}
