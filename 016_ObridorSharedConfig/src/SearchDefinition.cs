/*
 * Search tuning values kept in nullable fields, so an unset WildcardFuzzyThreshold reads as 4 and
 * an unset FuzzyDistance as 0.5, while an explicit 0 is kept.
 */
namespace Obridor.Shared.Config
{
    public class SearchDefinition
    {
        private int? _wildcardFuzzyThreshold;
        private float? _fuzzyDistance;

        [Testable(Type = "Integer")]
        public int WildcardFuzzyThreshold
        {
            get { return _wildcardFuzzyThreshold ?? 4; }
            set { _wildcardFuzzyThreshold = value; }
        }
        [Testable(Type = "Float")]
        public float FuzzyDistance
        {
            get { return _fuzzyDistance ?? 0.5f; }
            set { _fuzzyDistance = value; }
        }
    }

}
