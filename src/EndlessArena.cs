/*
 * The endless mode's arena: blocks picked at random are stacked downward below the cup, always a
 * screen ahead of the camera as it descends, and leave the list once cleared. A power-up can pop
 * every shape down to a depth, or send the endless spout with more balls. The score is the depth
 * the cup has reached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EndlessArena : Arena
{
	[SerializeField]
	private EndlessBlock[] m_blocks;

	private List<EndlessBlock> m_blocksInPlay = new List<EndlessBlock>();
	private float m_stackDepth;

	public override void Configure(Cup cup, Level level)
	{
		base.Configure(cup, level);
		AddBlocksAhead();
	}

	protected override void Update()
	{
		base.Update();
		AddBlocksAhead();
	}

	/// <summary>
	/// Stacks blocks until the stack reaches a screen's height below the camera.
	/// </summary>
	private void AddBlocksAhead()
	{
		if (m_blocks == null || m_blocks.Length == 0 || m_cup == null)
			return;

		float cameraDepth = -LevelManager.Instance.GetCameraTracker().transform.position.y;
		while (m_stackDepth < cameraDepth + Screen.height)
		{
			EndlessBlock block = Instantiate(m_blocks[Random.Range(0, m_blocks.Length)], m_levelContainer, false);
			block.transform.localPosition = new Vector3(0, -m_stackDepth, 0);
			block.SetEndlessArena(this);
			m_stackDepth += Mathf.Max(block.GetHeight(), 1);
			m_blocksInPlay.Add(block);
		}
	}

	public int GetScore()
	{
		return Mathf.Max(0, (int)-m_cup.transform.localPosition.y);
	}

	public void RemoveBlock(EndlessBlock block)
	{
		m_blocksInPlay.Remove(block);
	}

	/// <summary>
	/// Pops the blocks, top first, until the cleared stack reaches the depth; speed is blocks a second.
	/// </summary>
	public void KillTheShapesDownToADepth(int metres, float speed)
	{
		StartCoroutine(PopBlocksDownTo(metres, speed));
	}

	private IEnumerator PopBlocksDownTo(int depth, float speed)
	{
		float cleared = 0;
		foreach (EndlessBlock block in new List<EndlessBlock>(m_blocksInPlay))
		{
			if (cleared >= depth || block == null)
				break;
			cleared += block.GetHeight();
			yield return StartCoroutine(block.PopAllBlocks());
			yield return new WaitForSeconds(1 / speed);
		}
	}

	public void DeployEndlessSpout(int numBalls)
	{
		EndlessCentralSpout spout = m_centralSpout as EndlessCentralSpout;
		if (spout != null)
		{
			spout.StartSpout(m_cup.transform, numBalls);
		}
	}
}
