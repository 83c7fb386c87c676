/*
 * Calls an authenticated HTTP service for the current user's mall shops and news, timing each GET
 * and passing its path and duration to a performance collector. The two combined methods fetch
 * news and then shops, one request after the other, and match them in memory where a news
 * PublisherId equals a shop Id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Dordatro.Mobile.MallShops
{
	public class EndUserMallShopsService : HttpServiceBase
	{
		protected readonly IAuthenticationProvider _authenticationProvider;
		protected readonly IPerformanceCollector performanceCollector;

		public EndUserMallShopsService(string mallShopsUrl, IAuthenticationProvider authenticationProvider, IPerformanceCollector performanceCollector) : base(mallShopsUrl, authenticationProvider)
		{
			if (String.IsNullOrEmpty(mallShopsUrl))
			{
				throw new ArgumentNullException(nameof(mallShopsUrl));
			}

			if (authenticationProvider == null)
			{
				throw new ArgumentNullException(nameof(authenticationProvider));
			}

			this._authenticationProvider = authenticationProvider;

			// A missing collector becomes a NullPerformanceCollector, so the Track calls below
			// never need a null check.
			if (performanceCollector == null)
			{
				this.performanceCollector = new NullPerformanceCollector();
			}
			else
			{
				this.performanceCollector = performanceCollector;
			}
		}

		public async Task<IEnumerable<MallShop>> GetMallShops()
		{
			var stopwatch = Stopwatch.StartNew();
			var result = await base.Get<IEnumerable<MallShop>>("/me/mallshop", null).ConfigureAwait(false);
			// Stopped before Track is awaited, so only the request itself is measured.
			stopwatch.Stop();
			await this.performanceCollector.Track("GET", "/me/mallshop", stopwatch.Elapsed);
			return result;
		}

		public async Task<IEnumerable<News>> GetNews()
		{
			var stopwatch = Stopwatch.StartNew();
			var result = await base.Get<IEnumerable<News>>("/me/news", null).ConfigureAwait(false);
			stopwatch.Stop();
			await this.performanceCollector.Track("GET", "/me/news", stopwatch.Elapsed);
			return result;
		}

		public async Task<IEnumerable<News>> GetNewsWithMallShopsNames()
		{
			var news = await this.GetNews();
			var mallShops = await this.GetMallShops();
			foreach (var n in news)
			{
				// The first matching shop wins, and a news item with no matching shop keeps its
				// existing MallShopName.
				var mallShop = mallShops.Where(ms => ms.Id == n.PublisherId).FirstOrDefault();
				if (mallShop != null)
				{
					n.MallShopName = mallShop.Name;
				}
			}
			return news;
		}

		public async Task<IEnumerable<MallShop>> GetMallShopsWithCurrentNews()
		{
			var news = await this.GetNews();
			var mallShops = await this.GetMallShops();
			foreach(var mallShop in mallShops)
			{
				// Null when the shop published nothing; with several matches, only the first in
				// the news order is kept.
				mallShop.CurrentNews = news.Where(n => n.PublisherId == mallShop.Id).FirstOrDefault();
			}
			return mallShops;
		}
	}
}
