/*
 * Tests the auto insurance company and agent classes against the database. Companies are saved,
 * merged so that deals point at the kept one, renamed, and deleted only when no deal uses them.
 * Agents are saved, listed and updated, with the phone kept as digits only.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using DataAccess;
using Xunit;

namespace Sk1.Tests
{
    public class AutoInsuranceTests
    {
        [Fact]
        public void CompaniesAreSavedMergedIntoOneAndDeletedUnlessADealUsesThem()
        {
            // An 8-character piece of a new GUID keeps names unique between runs.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            daAutoInsuranceCompany company = new daAutoInsuranceCompany();
            int keep = 0, dup1 = 0, dup2 = 0, spare = 0;
            var shown = MessageBoxes.Capture(() =>
            {
                // One object is reused: each Save(0) stores the current name as a new company and
                // returns its ID.
                company.AutoInsuranceCompanyName = "Allied " + tag; keep = company.Save(0);
                company.AutoInsuranceCompanyName = "Alied " + tag; dup1 = company.Save(0);
                company.AutoInsuranceCompanyName = "Allied Ins " + tag; dup2 = company.Save(0);
                company.AutoInsuranceCompanyName = "Spare " + tag; spare = company.Save(0);
                // A deal pointing at dup1 is inserted directly, so the merge has a reference to
                // move over to keep.
                Db.Execute("INSERT INTO Deals (DealID, AutoInsuranceCompanyID) VALUES (@p0, @p1)", 910000 + dup1, dup1);
                company.MergeCompanies(keep, new ArrayList { dup1, dup2 });
            });
            Assert.Empty(shown);
            Assert.Equal(keep, Db.Scalar("SELECT AutoInsuranceCompanyID FROM Deals WHERE DealID = @p0", 910000 + dup1));
            Assert.False(company.FoundCompanyName("Alied " + tag));
            Assert.Equal(keep, company.GetCompanyID("Allied " + tag));
            Assert.Contains(company.GetCompanies().Rows.Cast<DataRow>(), r => (int)r["CompanyID"] == spare);
            company.ChangeCompanyName(spare, "Other " + tag);
            Assert.Equal("Other " + tag, company.GetCompanyName(spare));
            // keep now carries the deal, so Delete refuses it. spare has no deal and is deleted,
            // after which its name reads back as an empty string.
            Assert.False(company.Delete(keep));
            Assert.True(company.Delete(spare));
            Assert.Equal("", company.GetCompanyName(spare));
        }

        [Fact]
        public void AgentsAreSavedListedAndUpdatedWithPhoneDigitsOnly()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            daAutoInsuranceAgent agent = Make.Blank(new daAutoInsuranceAgent());
            int first = 0, second = 0;
            var shown = MessageBoxes.Capture(() =>
            {
                agent.AgentName = "Ann " + tag; agent.City = "Tyler"; agent.Phone = "(903) 555-0101";
                first = agent.Save(0);
                agent.AgentName = "Bob " + tag; agent.City = "Waco";
                // The second agent is saved from the same object, so it keeps Ann's phone; only
                // the name and city were changed.
                second = agent.Save(0);
                agent.GetAgentInfo(first);
                agent.City = "Plano";
                agent.Save(first);
            });
            Assert.Empty(shown);
            Assert.Equal(second, agent.GetAgentID("Bob " + tag));
            Assert.Equal(2, agent.GetAgents().Rows.Cast<DataRow>().Count(r => ((string)r["AgentName"]).EndsWith(tag)));
            Assert.Contains(agent.GetFixedLengthList(5, 12).Cast<string>(), s => s.Contains("Bob " + tag));
            agent.GetAgentInfo(first);
            Assert.Equal("Plano", agent.City);
            // The phone was entered as (903) 555-0101 and is expected back as 9035550101.
            Assert.Equal("9035550101", agent.Phone);
        }

        [Fact]
        public void MergingAListThatHoldsTheKeptCompanyKeepsIt()
        {
            string name = Make.Unique("Keep");
            daAutoInsuranceCompany company = new daAutoInsuranceCompany();
            var shown = MessageBoxes.Capture(() =>
            {
                company.AutoInsuranceCompanyName = name; int keep = company.Save(0);
                company.AutoInsuranceCompanyName = name + "x"; int dup = company.Save(0);
                // keep is also in the list of companies to merge away, yet it must survive with
                // its name.
                company.MergeCompanies(keep, new ArrayList { keep, dup });
                Assert.Equal(name, company.GetCompanyName(keep));
            });
            Assert.Empty(shown);
        }
    }
}
