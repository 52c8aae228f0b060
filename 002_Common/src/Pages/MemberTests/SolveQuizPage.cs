/*
 * Opens the authorized web page for one quiz, so id 42 gives the path "membertests/solve/42".
 */
using Common.Models.Locale;
using Common.Models.Route;

namespace Common.Pages.MemberTests
{
    class SolveQuizPage : WebPage
    {
        public SolveQuizPage(long id)
            : base(Router.Authorized(Models.Auth.Ident, Router.Url(
                new RouteRequest($"membertests/solve/{id}", null, null, null, true))), Translation.T("10 svarbių klausimų"), null, true) {
        }
    }
}
