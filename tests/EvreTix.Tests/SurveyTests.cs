/*
 * Seeds a survey with two questions and their answers, then checks the counts and percentages that
 * VoteResult.aspx renders, and the plain messages it gives for a missing or unknown SID.
 */
using Xunit;

namespace EvreTix.Tests
{
    [Collection("site")]
    public class SurveyTests
    {
        private readonly Site site;

        public SurveyTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void ResultsCountEachOptionOfEachQuestion()
        {
            site.Sql("INSERT INTO ZL_Survey (SurveyID, SurveyName, Description) VALUES (1, 'Lunch', 'What we eat')");
            site.Sql("INSERT INTO ZL_Question (QuestionID, SurveyID, QuestionTitle, QuestionContent) VALUES (1, 1, 'Drink?', 'Tea|Coffee'), (2, 1, 'Size?', 'S|M|L')");
            site.Sql("INSERT INTO ZL_Answer (QuestionID, AnswerContent) VALUES (1, 'Tea'), (1, 'Tea'), (1, 'Coffee'), (2, 'M')");
            string page = site.Get(site.Client(), "Common/VoteResult.aspx?SID=1");
            Assert.Contains("<h2>Lunch</h2>", page);
            Assert.Contains("What we eat", page);
            Assert.Contains("1.Drink? &nbsp;总数：3", page);
            // Tea has 2 of the 3 answers, so the text shows 66.67% and the bar width is rounded to
            // 67%.
            Assert.Matches("Tea</td>\\s*<td[^>]*><img src=\"/images/redline.jpg\"[^>]*width=\"67%\"[^>]*/></td>\\s*<td[^>]*>2\\(66.67%\\)", page);
            Assert.Contains(">1(33.33%)", page);
            Assert.Contains("2.Size? &nbsp;总数：1", page);
            // Size? has one answer, so M shows 100.00%, and the unanswered S still appears as
            // 0(0.00%).
            Assert.Matches("M</td>\\s*<td[^>]*><img[^>]*></td>\\s*<td[^>]*>1\\(100.00%\\)", page);
            Assert.Matches("S</td>\\s*<td[^>]*><img[^>]*></td>\\s*<td[^>]*>0\\(0.00%\\)", page);
            // The bar image the page refers to must be served as well.
            Assert.Equal(System.Net.HttpStatusCode.OK, site.Client().GetAsync("images/redline.jpg").Result.StatusCode);
        }

        [Fact]
        public void MissingOrUnknownSurveyIsRefused()
        {
            // Without SID, or with an id that has no survey, the page answers with a bare message
            // instead of results.
            Assert.Equal("缺少问卷投票的ID参数！", site.Get(site.Client(), "Common/VoteResult.aspx"));
            Assert.Equal("该问卷投票不存在！可能已被删除", site.Get(site.Client(), "Common/VoteResult.aspx?SID=99"));
        }
    }
}
