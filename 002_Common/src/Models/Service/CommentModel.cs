/*
 * Reports a comment by id to the server and discards the reply.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Common.Models.Route;
using System.Threading.Tasks;

namespace Common.Models.Service
{
    class CommentModel : BaseModel
    {
        public static async Task Report(long id)
        {
            var request = new RouteRequest(
                "comments/report",
                new RouteParams()
                    .Set("id", id, true)
            );

            var url = Router.Service(request, true);

            // Uses the Post overload with default arguments, meaning a deserialized reply and no
            // body dictionary; a null result goes unnoticed.
            await Post<GenericContainer<string>>(url);

            Reports.Call(typeof(MessageModel), nameof(Report), url, "Pranešti apie komentarą");
        }
    }
}
