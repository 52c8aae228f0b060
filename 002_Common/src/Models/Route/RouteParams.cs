/*
 * Holds query parameters as an ordered list of string pairs in which a key may repeat. Set decides
 * whether a key stays single or gains values, Get and Get<T> read the first value and GetAll reads
 * them all, and Router.Format later turns the list into a sorted, encoded query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Helpers;

namespace Common.Models.Route
{
    public class RouteParams : List<KeyValuePair<string, string>>
	{
        public RouteParams()
        {
            
        }

        /// <summary>
        /// Pieces without '=' are dropped, text after a second '=' is ignored and nothing is
        /// URL-decoded; since Set replaces by key, "?a=1&amp;a=2&amp;b" yields only a=2.
        /// </summary>
        public RouteParams(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }

            var pairs = input
                .TrimStart('?')
                .Split('&')
                .Select(item => item.Split('='))
                .ToList();

            if (!pairs.Any())
            {
                return;
            }

            var exists = pairs.Where(sub => sub.Length > 1 && sub[0] != null && sub[1] != null);

            foreach (var ex in exists)
            {
                Set(ex[0], ex[1]);
            }
        }

		public static KeyValuePair<string, string> Param(string key, object value)
		{
			return new KeyValuePair<string, string>(key, value.ToString());
		}

		public bool ContainsKey(string key)
		{
			var list = new List<string>();

			foreach (var item in ToArray().Where(sub => !list.Contains(sub.Key)))
			{
				list.Add(item.Key);
			}

			return list.Contains(key);
		}

		/// <summary>
		/// With unique true all entries for key are removed first, so Set(key, null) acts as a
		/// delete; with unique false the value is appended as another entry for GetAll to read.
		/// </summary>
		public RouteParams Set(string key, object value, bool unique = true)
		{
			if (unique)
			{
				Remove(key);
			}

			if (value != null)
			{
				Add(Param(key, value));
			}

			return this;
		}

        /// <summary>
        /// Adds one entry per item, so {1, 2} becomes key=1&amp;key=2 in the query.
        /// </summary>
        public RouteParams Set(string key, IList<long> value, bool unique = true)
        {
            if (unique)
            {
                Remove(key);
            }

            foreach (var item in value)
            {
                Add(Param(key, item));
            }

            return this;
        }

        /// <summary>
        /// A non-numeric first "id" value such as "abc" is reported through Reports.Exception and
        /// gives null.
        /// </summary>
        public long? Id ()
        {
            var o = Get("id");

            if (o == null)
            {
                return null;
            }

            try
            {
                return long.Parse(o.ToString());
            }
            catch (Exception ex)
            {
                Reports.Exception(ex, null);

                return null;
            }
        }

        public string AdsId()
        {
            var o = Get(Router.KeyAdsId);

            if (o == null)
            {
                return null;
            }

            try
            {
                return o.ToString();
            }
            catch (Exception ex)
            {
                Reports.Exception(ex, null);

                return null;
            }
        }

        public object Get (string key)
        {
            return ToArray().FirstOrDefault(x => x.Key == key).Value;
        }

		/// <summary>
		/// Converts the first value with Convert.ChangeType: "3" read as int gives 3, while "x" or
		/// a missing key gives defaultValue; bools accept "True" but not "1".
		/// </summary>
		public T Get<T>(string key, T defaultValue = default(T))
		{
			var value = this.FirstOrDefault(x => x.Key == key).Value;

            if (value == null)
            {
                return defaultValue;
            }

			try
			{
				return (T)Convert.ChangeType(value, typeof(T));
			}
			catch
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// A value that cannot be converted throws here.
		/// </summary>
		public T[] GetAll<T>(string key)
		{
			return this.Where(x => x.Key == key).Select(x =>
			{
				return (T)Convert.ChangeType(x.Value, typeof(T));
			}).ToArray();
		}

		public void Remove(string key, object value)
		{
			Remove(Param(key, value));
		}

		public void Remove(string key)
		{
			RemoveAll(item => item.Key.Equals(key));
		}

		/// <summary>
		/// Each pair gets a leading "&amp;" and no encoding, so {a=1, b=2} gives
		/// "&amp;a=1&amp;b=2".
		/// </summary>
		public override string ToString()
		{
			return this.Aggregate(string.Empty, (current, next) => current + ("&" + next.Key + "=" + next.Value));
		}
        
		/// <summary>
		/// True when the sex or an age key is above zero, location is non-empty, or any boolean
		/// flag is true.
		/// </summary>
		public bool IsMessageFilterActive()
        {
			var lytis = this.Get(Router.KeyParamSex, 0);
			var amzius = this.Get(Router.KeyParamAgeFrom, 0);
			var amzius2 = this.Get(Router.KeyParamAgeTo, 0);
			var vietove = this.Get<string>(Router.KeyParamLocation);
			var prisijunge = this.Get(Router.KeyParamOnline, false);
			var neatsakytos = this.Get(Router.KeyParamUnanswered, false);
			var draugai = this.Get(Router.KeyParamFriends, false);
			var archyvas = this.Get(Router.KeyParamArchive, false);
			var rimti = this.Get(Router.KeyParamSeriousRelantionship, false);

			return (lytis > 0 || amzius > 0 || amzius2 > 0 || !string.IsNullOrEmpty(vietove))
				|| prisijunge
				|| rimti
				|| neatsakytos
				|| draugai
				|| archyvas;
        }
	}
}
