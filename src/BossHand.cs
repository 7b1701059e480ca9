/*
 * Once the cup rises past a set share of the screen, a hand picks random blocks in view and taps
 * each one to destroy it. Configure sets the timing, the targets and the start position, and
 * leaves the hand paused. Interaction and ad events then pause it or restart a cooldown timer.
 * When the timer fires, SetNewTargets picks a batch of blocks and starts DestroyTargets, which
 * moves the hand to each one. OnReachedTarget taps the block, moves on to the next, and after the
 * last one schedules the next batch.
 */
using System.Collections;
using System.Collections.Generic;
using DravoviaServerObjects;
using UnityEngine;

public class BossHand : Core.Utils.BaseBehaviour
{
    /// <summary>
    /// Floor on speed, so one move to a target (1 / speed seconds) never takes more than 10
    /// seconds.
    /// </summary>
    private const float MIN_SPEED = 0.1f;
    private const string ANIM_HANDIDLE = "HandIdle";
    private const string ANIM_HANDTAP = "HandTap";

    [SerializeField]
    private UI.UIAnimator m_animator;
    [SerializeField]
    private Vector3 m_startingPosition;

    private float m_lowerCooldown;
    private float m_upperCooldown;
    private float m_speed;
    /// <summary>
    /// Weight per batch size: entry i is the weight of tapping i + 1 blocks in one round.
    /// </summary>
    private float[] m_destroyProbabilities;

    /// <summary>
    /// Seconds spent on the current move; it is reset when each target is reached.
    /// </summary>
    private float timer;
    /// <summary>
    /// Viewport fraction (0 is the bottom of the screen, 1 the top) the cup must reach before the
    /// hand attacks.
    /// </summary>
    private float m_targetHeight;

    private Shape[] m_levelBlocks;
    private List<Shape> m_targets;
    private Shape m_target;
    private Cup m_cup;

    private bool m_paused;
    private Coroutine m_destroyTargets;

    public void Configure(DravoviaLevel.BossSettings settings, Shape[] levelBlocks, float targetHeight, Cup cup)
    {
        // The cooldown range is the base value plus or minus the randomisation, so a cooldown of 3
        // with randomisation 1 gives waits of 2 to 4 seconds.
        m_lowerCooldown = settings.cooldown - settings.cooldownRandomisation;
        m_upperCooldown = settings.cooldown + settings.cooldownRandomisation;
        m_speed = Mathf.Max(MIN_SPEED, settings.speed);

        m_animator.PlayAnimation(ANIM_HANDIDLE);

        m_destroyProbabilities = settings.destroyBlockProbabilities;
        m_targetHeight = targetHeight;

        m_levelBlocks = levelBlocks;

        m_cup = cup;
        // The starting position is read as a viewport point, and only its x and y are added to the
        // cup's position, so z stays at the cup's depth.
        Vector3 pos = Camera.main.ViewportToWorldPoint(m_startingPosition);
        transform.position = m_cup.transform.position + new Vector3(pos.x, pos.y, 0);

        GameplayEvents.SetInteraction += CanInteract;

        Core.Events.AdEvents.AdShown += SetActive;
        Core.Events.AdEvents.AdStartedShow += SetInActive;
        // The hand starts paused; nothing is scheduled until SetInteraction(true) or AdShown calls
        // SetActive.
        m_paused = true;
    }

    public void SetCup(Cup cup) {
        m_cup = cup;
    }

    protected override void OnDestroy()
    {
        GameplayEvents.SetInteraction -= CanInteract;

        Core.Events.AdEvents.AdShown -= SetActive;
        Core.Events.AdEvents.AdStartedShow -= SetInActive;

        base.OnDestroy();
    }

    private void SetInActive()
    {
        m_paused = true;
        // Cancels a pending round, but a DestroyTargets coroutine already running keeps waiting in
        // its pause loop until SetActive clears the flag.
        CancelInvoke(SetNewTargets);
    }

    private void SetActive()
    {
        m_paused = false;
        // A running batch schedules the next round when it ends; a pending round restarts its
        // cooldown.
        if (m_destroyTargets == null)
        {
            CancelInvoke(SetNewTargets);
            Invoke(SetNewTargets, GetCooldown());
        }
    }

    private void CanInteract(bool active)
    {
        if (active)
        {
            SetActive();
        }
        else
        {
            SetInActive();
        }
    }

    private void SetNewTargets()
    {
        m_targets = new List<Shape>();

        // If the Cup has reached top Boss Challenge then attack the last so many blocks.
        float cupHeight = Camera.main.WorldToViewportPoint(m_cup.transform.position).y;
        // World y of the target height; only blocks below this line and above the bottom of the
        // screen can be picked.
        float maxHeight = Camera.main.ViewportToWorldPoint(Vector3.up * m_targetHeight).y;
        if (cupHeight >= m_targetHeight) {
            int number = GetNumberOfTargets();
            for (int i = 0; i < number; i++)
            {
                // Each pick is independent and random, so the same block can be picked more than
                // once in a batch.
                Shape target = GetShape(maxHeight);
                if (target != null)
                {
                    m_targets.Add(target);
                }
            }
        }

        if (m_targets.Count > 0)
        {
            m_target = m_targets[0];
            m_destroyTargets = StartCoroutine(DestroyTargets());
        }
        else
        {
            // No eligible blocks or a zero-size batch: check again after another random cooldown.
            Invoke(SetNewTargets, GetCooldown());
        }
    }

    private int GetNumberOfTargets()
    {
        // Get total weight.
        float totalWeight = 0; int i;
        for (i = 0; i < m_destroyProbabilities.Length; i++)
        {
            totalWeight += m_destroyProbabilities[i];
        }

        // Get the random weight to select based on.
        int number = 0;
        // Weighted pick. With weights [0.5, 0.3, 0.2] and a roll of 0.6, the running total is 0.5
        // (not above 0.6) and then 0.8 (above it), so 2 is returned.
        float randomWeight = Random.Range(0, totalWeight);
        totalWeight = 0;

        // Iterate over weights to check if the random weight is in range, if so get the index + 1.
        for (i = 0; i < m_destroyProbabilities.Length; i++)
        {
            totalWeight += m_destroyProbabilities[i];
            number = i + 1;
            if (totalWeight > randomWeight) {
                return number;
            }
        }

        // Reached when the weights are empty or all zero, because no running total can exceed the
        // roll.
        return 0;
    }

    private Shape GetShape(float maxHeight)
    {
        List<Shape> shapes = new List<Shape>();

        // Get the minimum position by setting y to 0 on (0, 0)
        float minHeight = Camera.main.ViewportToWorldPoint(Vector3.zero).y;

        // Iterate over all blocks, if they are within the hit target then add them to a target list.
        for (int i = 0; i < m_levelBlocks.Length; i++)
        {
            // Destroyed blocks leave null entries in the level array and are skipped.
            if (m_levelBlocks[i] != null)
            {
                float blockY = m_levelBlocks[i].transform.position.y;
                if (blockY < maxHeight && blockY > minHeight)
                {
                    shapes.Add(m_levelBlocks[i]);
                }
            }
        }

        if (shapes.Count > 0)
        {
            Shape random = shapes[Random.Range(0, shapes.Count)];
            return random;
        }

        return null;
    }

    private IEnumerator DestroyTargets()
    {
        // Move to the first target.
        timer = 0;
        while (m_target == null)
        {
            yield return null;
        }

        while (true)
        {
            while (m_paused)
            {
                yield return null;
            }

            // Time does not advance while paused, because the pause loop above yields before this
            // line.
            timer += Time.deltaTime;
            // The lerp factor grows from 0 to 1 over 1 / speed seconds, so the hand closes more of
            // the remaining gap each frame. At speed 0.5 the move takes 2 seconds.
            float moveAmount = timer * m_speed;
            if (m_target != null)
            {
                // The target may be destroyed in the middle of a move; the hand then holds its
                // position until the time runs out.
                transform.position = Vector3.Lerp(transform.position, m_target.transform.position, moveAmount);
            }

            // Once we have made it, tap and continue to move to the next target.
            if (timer >= 1.0f / m_speed)
            {
                if (m_target != null)
                {
                    transform.position = m_target.transform.position;
                }
                OnReachedTarget();

                timer = 0;
                // After the last target of a batch the coroutine has been stopped and ends at
                // this wait; the next batch starts its own.
                while (m_target == null)
                {
                    yield return null;
                }

            } else
            {
                yield return null;
            }
        }
    }

    private void OnReachedTarget()
    {
        // The tap animation's completion callback returns the hand to idle.
        m_animator.PlayAnimation(ANIM_HANDTAP, () =>
        {
            m_animator.PlayAnimation(ANIM_HANDIDLE);

        });

        // Tell the block that is has been tapped to destroy(Animate), then set the target.
        int index = m_targets.IndexOf(m_target);
        // The tapped slot is set to null, so each listed block is tapped at most once through this
        // slot.
        if (m_targets[index] != null)
        {
            m_targets[index].Tapped(true);
            m_targets[index] = null;
            m_target = null;
        }

        // If last target
        if (index == m_targets.Count - 1)
        {
            // Set up the next set of targets to destroy.
            StopCoroutine(m_destroyTargets);
            m_destroyTargets = null;
            // After the last block in the batch, the next round is scheduled after a random
            // cooldown.
            Invoke(SetNewTargets, GetCooldown());
        } else
        {
            // Otherwise the next move starts from the current position toward the next listed
            // block.
            m_target = m_targets[index + 1];
        }
    }

    private float GetCooldown()
    {
        // The result is clamped at zero, so a randomisation larger than the cooldown can give an
        // immediate retry, never a negative delay.
        return Mathf.Max(Random.Range(m_lowerCooldown, m_upperCooldown), 0.0f);
    }

}
