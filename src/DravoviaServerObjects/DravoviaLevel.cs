/*
 * A level as the server describes it: the prefab that holds its shapes, its category (the default
 * list or AR), the stars its ball counts earn, the stars needed to play it, and for the variants a
 * timer, a ball type or a boss.
 */
using Evrario;

namespace DravoviaServerObjects
{
    public class DravoviaLevel : ServerObjectDocument
    {
        public string prefabName;
        public string categoryID;
        public string levelType;
        public string ballType;
        public int[] starThresholds;
        public int starPlayRequirement;
        /// <summary>Milliseconds to finish a timed level; 0 when the level has no timer.</summary>
        public float challengeTimer;
        public BossSettings bossSettings;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("prefab_name", () => prefabName);
            AddMapping("category_id", () => categoryID);
            AddMapping("level_type", () => levelType);
            AddMapping("ball_type", () => ballType);
            AddMapping("star_thresholds", () => starThresholds);
            AddMapping("star_play_requirement", () => starPlayRequirement);
            AddMapping("challenge_timer", () => challengeTimer);
            AddMapping("boss_settings", () => bossSettings);
        }

        public class BossSettings : ServerObjectBase
        {
            public float cooldown;
            public float cooldownRandomisation;
            public float speed;
            public float[] destroyBlockProbabilities;

            protected override void AddMappings()
            {
                AddMapping("cooldown", () => cooldown);
                AddMapping("cooldown_randomisation", () => cooldownRandomisation);
                AddMapping("speed", () => speed);
                AddMapping("destroy_block_probabilities", () => destroyBlockProbabilities);
            }
        }
    }
}
