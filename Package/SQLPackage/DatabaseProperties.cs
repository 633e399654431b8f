/*
 * Holds the settings that describe a database, mostly as plain strings: size, data, log and
 * filestream locations, collation, recovery mode, compatibility level, a full-text flag and a list
 * of options. Options can be assigned as an array or parsed from delimited text by
 * SetDatabaseOptions, which splits on Separator, a semicolon by default. The copy constructor
 * copies only part of this state.
 */
namespace Package.SQLPackage {
    using System;

    internal class DatabaseProperties {
        public DatabaseProperties(){}

        /// <summary>
        /// Copies nine of the settings; FilestreamNames and FiletableDirectoryName stay null and
        /// Separator stays ';'. DatabaseOptions copies the array reference, so both objects share
        /// one array, and a change to an element made through either is seen by both. A null other
        /// throws.
        /// </summary>
        public DatabaseProperties(DatabaseProperties other) {
            this.Collate = other.Collate;
            this.DatabaseLocation = other.DatabaseLocation;
            this.DatabaseSize = other.DatabaseSize;
            this.LogLocation = other.LogLocation;
            this.FilestreamLocation = other.FilestreamLocation;
            this.RecoveryMode = other.RecoveryMode;
            this.CompatibilityLevel = other.CompatibilityLevel;
            this.DatabaseOptions = other.DatabaseOptions;
            this.FullTextEnabled = other.FullTextEnabled;
        }

        public string DatabaseSize {
            get {
                return this.m_DatabaseSize;
            }
            set {
                this.m_DatabaseSize = value;
            }
        }

        public string DatabaseLocation {
            get {
                return this.m_DatabaseLocation;
            }
            set {
                this.m_DatabaseLocation = value;
            }
        }

        public string LogLocation {
            get {
                return this.m_LogLocation;
            }
            set {
                this.m_LogLocation = value;
            }
        }

        public string FilestreamLocation {
            get {
                return this.m_FilestreamLocation;
            }
            set {
                this.m_FilestreamLocation = value;
            }
        }

        public string FilestreamNames {
            get {
                return this.m_FilestreamNames;
            }
            set {
                this.m_FilestreamNames = value;
            }
        }

        public string Collate {
            get {
                return this.m_Collate;
            }
            set {
                this.m_Collate = value;
            }
        }

        public string RecoveryMode {
            get {
                return this.m_RecoveryMode;
            }
            set {
                this.m_RecoveryMode = value;
            }
        }

        public int CompatibilityLevel {
            get {
                return this.m_CompatibilityLevel;
            }
            set {
                this.m_CompatibilityLevel = value;
            }
        }

        public string[] DatabaseOptions {
            get { return m_DatabaseOptions; }
            set { m_DatabaseOptions = value; }
        }

        /// <summary>
        /// Read only by SetDatabaseOptions, so changing it afterwards does not re-split options
        /// already stored.
        /// </summary>
        public char Separator {
            get { return m_Separator; }
            set { m_Separator = value; }
        }

        public bool FullTextEnabled {
            get { return m_FullTextEnabled; }
            set { m_FullTextEnabled = value; }
        }

        public string FiletableDirectoryName
        {
            get { return this.m_FiletableDirectoryName; }
            set { this.m_FiletableDirectoryName = value; }
        }

        private string m_DatabaseSize;
        private string m_DatabaseLocation;
        private string m_LogLocation;
        private string m_FilestreamLocation;
        private string m_FilestreamNames;
        private string m_Collate;
        private string m_RecoveryMode;
        private int m_CompatibilityLevel;
        private char m_Separator = ';';
        /// <summary>
        /// Stays null until options are assigned or parsed.
        /// </summary>
        private string[] m_DatabaseOptions = null;
        private bool m_FullTextEnabled = false;
        private string m_FiletableDirectoryName = null;

        /// <summary>
        /// Replaces any earlier options with the split of text: "A;B" gives the two entries "A" and
        /// "B". Empty segments are kept, so "A;;B" gives three entries and an empty string gives
        /// one empty entry. A null text throws.
        /// </summary>
        public void SetDatabaseOptions(string text)
        {
            this.m_DatabaseOptions = text.Split(this.Separator);
        }
    }
}
