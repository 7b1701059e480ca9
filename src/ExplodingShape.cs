/*
 * A shape that spawns an explosion effect where it stands just before running the base death
 * logic. The effect's growth, lifetime and force come from the gameplay settings, and its size
 * comes from the shape's own rect area.
 */
using DravoviaServerObjects;
using UnityEngine;

public class ExplodingShape : Shape
{
	[SerializeField] private ExplosionVFX m_vfxPrefab;

	private float m_explosionRadius;
	private float m_explosionLifeTime;
	private float m_explosionForce;

	protected override void Die()
	{
		MakeExplosionVFX();

		base.Die();
	}

	private void MakeExplosionVFX()
	{
		// With no prefab assigned, the shape dies without any effect.
		if( m_vfxPrefab != null )
		{
			var vfx = Instantiate( m_vfxPrefab, transform.parent, false );
			vfx.transform.position = transform.position;

            DravoviaGameSettings gameSettings = DravoviaGameSettingsManager.Instance.GetGameSettings();
            DravoviaGameSettings.GamePlaySettings gameMechanicsSettingsEx = gameSettings.gamePlaySettings;
            m_explosionRadius = gameMechanicsSettingsEx.explosionVFXRadius;
			m_explosionLifeTime = gameMechanicsSettingsEx.explosionVFXLifetime;
			m_explosionForce = gameMechanicsSettingsEx.explosionVFXForce;

			// The area passed on is width times height, e.g. a 100 by 50 rect gives 5000; the cast
			// needs this shape to sit on a RectTransform.
			var rt = ( (RectTransform) transform ).rect;

			vfx.Initialize( m_explosionRadius, m_explosionLifeTime, m_explosionForce, rt.width * rt.height );
		}
	}
}
