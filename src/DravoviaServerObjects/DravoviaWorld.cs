/*
 * Describes a world by its level range and star gate requirement, maps each of these to a server
 * key, and lets worlds be sorted.
 */
using System.Linq.Expressions;
using Evrario;

namespace DravoviaServerObjects
{
    public class DravoviaWorld : ServerObjectDocument, System.IComparable<DravoviaWorld>
    {
        public int starGateRequirement;
        public int levelUpperBound;
        public int levelLowerBound;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("level_lower_bound", Expression.Lambda<System.Func<int>>(Expression.Field(Expression.Constant(this), typeof(DravoviaWorld).GetField("levelLowerBound")), false));
            AddMapping("level_upper_bound", Expression.Lambda<System.Func<int>>(Expression.Field(Expression.Constant(this), typeof(DravoviaWorld).GetField("levelUpperBound")), false));
            AddMapping("star_gate_requirement", Expression.Lambda<System.Func<int>>(Expression.Field(Expression.Constant(this), typeof(DravoviaWorld).GetField("starGateRequirement")), false));
        }

        /// <summary>
        /// Orders worlds only by levelUpperBound: with upper bounds of 20 and 40, the result is
        /// negative, so the 20 world sorts first. Equal upper bounds compare as 0 whatever the
        /// other fields hold, and a null argument throws.
        /// </summary>
        public int CompareTo(DravoviaWorld otherWorld)
        {
            return levelUpperBound.CompareTo(otherWorld.levelUpperBound);
        }
    }
}
