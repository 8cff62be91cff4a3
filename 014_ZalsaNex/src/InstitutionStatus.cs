/*
 * Holds one institution's name and decimal key, and orders instances by name text followed by key
 * text.
 */
using System;

namespace ZalsaNex
{
    public class InstitutionStatus : IComparable<InstitutionStatus>
    {
        public string InstName { get; set; }
        public decimal Pk { get; set; }

        public InstitutionStatus()
        {
            InstName = "";
            Pk = (decimal)0.0;
        }

        public InstitutionStatus(string name, decimal pk)
        {
            InstName = name;
            Pk = pk;
        }
        public int CompareTo(InstitutionStatus obj)
        {
            // Name and key are joined before comparing, so "Bank"+"1" = "Bank1" sorts before
            // "Bank"+"12" = "Bank12".
            string name1 = this.InstName + this.Pk.ToString();
            string name2 = obj.InstName + obj.Pk.ToString();

            return name1.CompareTo(name2);
        }
    }
}
