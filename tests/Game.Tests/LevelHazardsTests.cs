/*
 * Builds a fan and an exploding block by hand in a loaded scene. The fan pushes a ball entering
 * its trigger upward and plays its sound. Tapping the block spawns an explosion that pushes a
 * nearby ball away and removes itself after a while.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LevelHazardsTests : ServerTest
    {
        private static Rigidbody2D BallAt(Vector3 position)
        {
            // Makes a copy of the placeholder prefab, tagged "Ball" so the hazards treat it as a
            // ball.
            GameObject ball = Object.Instantiate(Placeholder.Prefab("Ball", typeof(Rigidbody2D)));
            ball.tag = "Ball";
            ball.AddComponent<Collider2D>();
            ball.transform.position = position;
            return ball.GetComponent<Rigidbody2D>();
        }

        [Fact]
        public void AFanPushesBallsAndAnExplodingShapeExplodesWhenTouched()
        {
            MainScene.Load(false);
            // A fan as a level holds it: its widget prefab, forces and timings set in the inspector.
            GameObject fanHolder = new GameObject("Fan");
            // The holder stays inactive while the creator's private fields are set, so its Awake
            // and OnEnable run only at activation, with the values already in place.
            fanHolder.SetActive(false);
            FanCreator creator = fanHolder.AddComponent<FanCreator>();
            GameObject fanWidget = Placeholder.Prefab("FanWidget", typeof(FanWidget));
            fanWidget.AddComponent<global::UI.UIAnimator>();
            MainScene.Set(creator, "m_prefabFanWidget", fanWidget);
            // An upward force of 20, so a pushed ball ends with a positive y velocity.
            MainScene.Set(creator, "m_forceBall", new Vector2(0, 20));
            MainScene.Set(creator, "m_onTime", 3f);
            MainScene.Set(creator, "m_offTime", 2f);
            fanHolder.SetActive(true);
            Rigidbody2D ball = BallAt(Vector3.zero);
            fanHolder.GetComponentInChildren<FanWidget>().gameObject.SendMessage("OnTriggerEnter2D", ball.GetComponent<Collider2D>());
            Engine.Frames(30);
            Assert.True(ball.velocity.y > 0);
            // With the sound effects on, the running fan is heard.
            AudioSource fanSound = (AudioSource)typeof(FanWidget).GetField("m_fanAudioSource", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(fanHolder.GetComponentInChildren<FanWidget>());
            Assert.True(fanSound.volume > 0);

            GameObject shape = new GameObject("Bomb");
            shape.AddComponent<RectTransform>();
            shape.AddComponent<Collider2D>();
            shape.AddComponent<Rigidbody2D>();
            MainScene.Set(shape.AddComponent<ExplodingShape>(), "m_vfxPrefab", Placeholder.Prefab("ExplosionVFX", typeof(ExplosionVFX)).GetComponent<ExplosionVFX>());
            shape.SendMessage("OnMouseDown");
            ExplosionVFX explosion = Object.FindObjectOfType<ExplosionVFX>();
            Assert.NotNull(explosion);
            Rigidbody2D near = BallAt(new Vector3(1, 0, 0));
            // The ball sits at x = 1, and being pushed away along x shows as a positive x
            // velocity.
            explosion.gameObject.SendMessage("OnTriggerStay2D", near.GetComponent<Collider2D>());
            Assert.True(near.velocity.x > 0);
            Engine.Frames(2 * 60);
            // Unity's overloaded == is true for a destroyed object. Assert.Null would not see
            // this, because the C# reference itself is still set.
            Assert.True(explosion == null);
        }
    }
}
