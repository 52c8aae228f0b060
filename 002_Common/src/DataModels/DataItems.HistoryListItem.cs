/*
 * One history entry: an integer id, a timestamp and a message.
 */
using System;

namespace Common.DataModels
{
    public class HistoryListItem
    {
        public int Id { get; set; }

        public DateTime Date { get; set; }
        public string Message { get; set; }
    }
}
