namespace RedGate.SQLPackager.UI
{
    /// <summary>
    /// One language entry of the collation tables: its name, and whether it is overridden by a
    /// "_90" version of the language.
    /// </summary>
    class Collation
    {
        public string m_Name;
        public bool m_Overriden;

        public Collation()
        {
        }

        public Collation(string name, bool overriden)
        {
            m_Name = name;
            m_Overriden = overriden;
        }
    }
}
