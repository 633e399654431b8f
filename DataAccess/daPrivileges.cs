namespace DataAccess
{
    /// <summary>
    /// The signed-in user of this program, whose settings (Users) the data-access classes keep.
    /// </summary>
    public static class daPrivileges
    {
        public static int UserID { get; set; }
    }
}
