using System;
using DataAccess;

namespace LicenceCheck
{
    /// <summary>
    /// Starts as the program must: the licence check comes first (it also takes in autoexec.lic
    /// when one lies in the current folder), and the program goes no further when it refuses.
    /// </summary>
    static class Program
    {
        static int Main()
        {
            int daysLeft = new daLicensing().GetDaysLeft();
            Console.WriteLine("Days left on the licence: " + daysLeft);
            if (daysLeft < 0)
            {
                Console.WriteLine("The licence is not valid or has expired: enter a new licence code to go on.");
                return 1;
            }
            Console.WriteLine("The licence is in force.");
            return 0;
        }
    }
}
