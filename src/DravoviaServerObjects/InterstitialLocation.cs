/*
 * Maps a location name and its show flag to server keys, each read from this instance through an
 * expression tree.
 */
using System.Linq.Expressions;
using Evrario;

namespace DravoviaServerObjects
{
    [System.Serializable]
    public class InterstitialLocation : ServerObjectBase
    {
        public string location;
        public bool canShow;

        protected override void AddMappings()
        {
            AddMapping("location", Expression.Lambda<System.Func<string>>(Expression.Field(Expression.Constant(this), typeof(InterstitialLocation).GetField("location")), false));
            // This key is spelled exactly like the field, unlike the snake_case keys of the other
            // classes.
            AddMapping("canShow", Expression.Lambda<System.Func<bool>>(Expression.Field(Expression.Constant(this), typeof(InterstitialLocation).GetField("canShow")), false));
        }
    }
}
