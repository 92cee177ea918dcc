namespace Obridor.iShareData.Lib
{
    /// <summary>
    /// An IPublisherCondition is a condition evaluator, whose Result property will return a true or false value after evaluating two of its properties,
    /// PropertyOne and PropertyTwo.  These properties will be flexible and return whatever relevant object is required to pass the condition. Different
    /// conditions may take different things.
    /// </summary>
    public interface IPublisherCondition
    {
        /// <summary>
        /// Returns the name of the condition, ie, 'StringEquals', 'StringContains', 'IntegerEquals' etc.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// The first property that will be compared by the condition.
        /// </summary>
        object PropertyOne { get; set; }
        /// <summary>
        /// The second property that will be compared by the condition.
        /// </summary>
        object PropertyTwo { get; set; }
        /// <summary>
        /// Returns the result of evaluating PropertyOne and PropertyTwo in relation to the condition.
        /// </summary>
        bool Result { get; }
        /// <summary>
        /// Clears the values in PropertyOne and PropertyTwo, therefore preventing the readout of the Result property.
        /// </summary>
        void Clear();
    }
}
