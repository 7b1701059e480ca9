/*
 * Maps server keys onto the fields of an adventure progress record and its nested per-level
 * entries. Each mapping is an expression tree that reads a field from a constant holding this very
 * instance, so invoking it yields that object's current field value.
 */
using System.Linq.Expressions;
using Evrario;

namespace DravoviaServerObjects
{
    public class AdventureProgress : ServerObjectDocument
    {
        public string cupType;
        public Progress[] progress;

        protected override void AddMappings()
        {
            base.AddMappings();

            // GetField finds the field by its literal name, so renaming cupType or progress
            // without updating the string makes GetField return null and Expression.Field throw.
            AddMapping("cup_type", Expression.Lambda<System.Func<string>>(Expression.Field(Expression.Constant(this), typeof(AdventureProgress).GetField("cupType")), false));
            AddMapping("progress", Expression.Lambda<System.Func<Progress[]>>(Expression.Field(Expression.Constant(this), typeof(AdventureProgress).GetField("progress")), false), true);
        }

        public class Progress : ServerObjectBase
        {
            public int levelId;
            public int maxStars;
            public int highScore;

            protected override void AddMappings()
            {
                AddMapping("level_id", Expression.Lambda<System.Func<int>>(Expression.Field(Expression.Constant(this), typeof(Progress).GetField("levelId")), false), true);
                AddMapping("max_stars", Expression.Lambda<System.Func<int>>(Expression.Field(Expression.Constant(this), typeof(Progress).GetField("maxStars")), false), true);
                AddMapping("high_score", Expression.Lambda<System.Func<int>>(Expression.Field(Expression.Constant(this), typeof(Progress).GetField("highScore")), false), true);
            }
        }
    }
}
