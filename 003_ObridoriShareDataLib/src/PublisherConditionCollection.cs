/*
 * Registry of the five built-in publisher conditions, built in the constructor and keyed by each
 * condition's own Name. A lookup by name hands back the stored instance after calling its Clear.
 */
using System;
using System.Collections.Generic;

namespace Obridor.iShareData.Lib
{
    public class PublisherConditionCollection
    {
        private Dictionary<String, IPublisherCondition> conditions 
            = new Dictionary<string, IPublisherCondition>();

        /// <summary>
        /// An unknown name throws ArgumentException. Every lookup returns the same stored instance,
        /// so a caller holding it shares it with later lookups of that name, which call Clear on it
        /// again.
        /// </summary>
        public IPublisherCondition this[string name]
        {
            get
            {
                if (!conditions.ContainsKey(name))
                {
                    throw new ArgumentException(String.Format("Invalid condition name: {0}", name));
                }
                IPublisherCondition c = conditions[name];
                c.Clear();
                return c;
            }
        }

        public int Count
        {
            get
            {
                return this.conditions.Count;
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so two conditions reporting the same Name
        /// would make construction fail.
        /// </summary>
        public PublisherConditionCollection()
        {
            PublisherConditions.IntegerEquals ize = new PublisherConditions.IntegerEquals();
            conditions.Add(ize.Name, ize);

            PublisherConditions.IntegerLessThan ilt = new PublisherConditions.IntegerLessThan();
            conditions.Add(ilt.Name, ilt);

            PublisherConditions.IntegerGreaterThan igt = new PublisherConditions.IntegerGreaterThan();
            conditions.Add(igt.Name, igt);

            PublisherConditions.StringEquals se = new PublisherConditions.StringEquals();
            conditions.Add(se.Name, se);

            PublisherConditions.StringContains sc = new PublisherConditions.StringContains();
            conditions.Add(sc.Name, sc);
        }
    }
}
