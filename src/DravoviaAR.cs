/*
 * The AR side of the game on this device. It runs without AR, so AR levels are never started; the
 * shapes take the physics material of the level being played.
 */
using Core.Utils;
using UnityEngine;

public class DravoviaAR : MonoSingleton<DravoviaAR>
{
	[SerializeField]
	private PhysicMaterial m_physicsMaterial;

	[SerializeField]
	private PhysicMaterial m_arPhysicsMaterial;

	public PhysicMaterial ShapePhysicsMaterial()
	{
		return LevelManager.Instance.GetCurrentLevelIsAR() ? m_arPhysicsMaterial : m_physicsMaterial;
	}
}
