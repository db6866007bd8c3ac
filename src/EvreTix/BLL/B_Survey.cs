/*
 * Holds static read-only queries: one survey, its questions in QuestionID order, and answer
 * tallies from ZL_Answer per question or per question and option.
 */
using System.Collections.Generic;
using EvreTix.Common;
using EvreTix.Model;

namespace EvreTix.BLL
{
    public static class B_Survey
    {
        public static M_Survey GetSurveyBySid(int surveyId)
        {
            // An unknown id gives a new M_Survey whose IsNull stays true, which is what callers
            // can test.
            return SqlHelper.Model<M_Survey>("SELECT * FROM ZL_Survey WHERE SurveyID=@0", surveyId);
        }

        public static IList<M_Question> GetQueList(int surveyId)
        {
            return SqlHelper.Models<M_Question>("SELECT * FROM ZL_Question WHERE SurveyID=@0 ORDER BY QuestionID", surveyId);
        }

        /// <summary>
        /// 题目的回答数
        /// </summary>
        public static int GetAnsCount(int questionId)
        {
            return DataConverter.CLng(SqlHelper.Scalar("SELECT COUNT(*) FROM ZL_Answer WHERE QuestionID=@0", questionId));
        }

        /// <summary>
        /// 题目中选了该项的回答数
        /// </summary>
        public static int GetAnsOptionCount(int questionId, string option)
        {
            // The whole AnswerContent must equal option, so a stored answer that holds several
            // options is not counted for any one of them.
            return DataConverter.CLng(SqlHelper.Scalar("SELECT COUNT(*) FROM ZL_Answer WHERE QuestionID=@0 AND AnswerContent=@1", questionId, option));
        }
    }
}
