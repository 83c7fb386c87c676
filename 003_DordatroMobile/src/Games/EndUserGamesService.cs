/*
 * Wraps the user's game endpoints: each public method builds a query or path, awaits a typed Get
 * or Post from HttpServiceBase, times that call with a Stopwatch and reports the method and route
 * to the performance collector before returning. Session lists are requested as TombolaSession and
 * returned as GameSession, which the covariance of IEnumerable allows. The constructor sets up the
 * shared collector and a serializer binder built from the three concrete game types.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Dordatro.Mobile.Loyalty;

namespace Dordatro.Mobile.Games
{
    public class EndUserGamesService : HttpServiceBase
    {
        protected readonly IAuthenticationProvider _authenticationProvider;
        protected readonly IPerformanceCollector performanceCollector;

        public EndUserGamesService(string customerMasterUrl, IAuthenticationProvider authenticationProvider, IPerformanceCollector performanceCollector)
            : base(customerMasterUrl, authenticationProvider)
        {
            if (string.IsNullOrEmpty(customerMasterUrl))
                throw new ArgumentNullException("customerMasterUrl");

            if (authenticationProvider == null)
                throw new ArgumentNullException("authenticationProvider");

            _authenticationProvider = authenticationProvider;

            // A missing collector is replaced by NullPerformanceCollector, so the Track calls
            // below never dereference null.
            if (performanceCollector == null)
                this.performanceCollector = new NullPerformanceCollector();
            else
                this.performanceCollector = performanceCollector;

            // The binder is given only the concrete bet, prize and session classes, since their
            // bases are abstract and cannot be created directly.
            serializerSettings = new JsonSerializerSettings();
            serializerSettings.Binder = new JsonSerializationBinder(
                typeof(LoyaltyOfferPrize),
                typeof(LoyaltyUnitsBet),
                typeof(TombolaSession)
            );
        }

        public async Task<IEnumerable<GameSession>> GetActiveGameSessions()
        {
            // Active and ended sessions use the same route and differ only in this flag: false
            // here, true in GetEndedGameSessions.
            var query = new Dictionary<string, object>
            {
                {"ended", false}
            };

            var stw = Stopwatch.StartNew();
            var result = await Get<IEnumerable<TombolaSession>>("/me/session", query).ConfigureAwait(false);
            stw.Stop();

            // Timing covers only the awaited request; if Get throws, Track is skipped, so a failed
            // call records no timing.
            await performanceCollector.Track("GET", "/me/session", stw.Elapsed);
            return result;
        }

        public async Task<IEnumerable<GameSession>> GetEndedGameSessions()
        {
            var query = new Dictionary<string, object>
            {
                {"ended", true}
            };

            var stw = Stopwatch.StartNew();
            var result = await Get<IEnumerable<TombolaSession>>("/me/session", query).ConfigureAwait(false);
            stw.Stop();

            await performanceCollector.Track("GET", "/me/session", stw.Elapsed);
            return result;
        }

        public async Task RegisterToSession(string sessionId)
        {
            if (string.IsNullOrEmpty(sessionId))
                throw new ArgumentNullException("sessionId");

            var stw = Stopwatch.StartNew();
            // The id goes into the path as given, and the body is a literal empty JSON object; the
            // response is discarded.
            await Post<object>(string.Format("/me/registration/{0}", sessionId), "{}").ConfigureAwait(false);
            stw.Stop();

            // The route template is reported instead of the real id, so timings for every session
            // land under one name.
            await performanceCollector.Track("POST", "/me/registration/{sessionId}", stw.Elapsed);
        }

        public async Task<IEnumerable<GameSession>> GetSessionRegistrations()
        {
            var query = new Dictionary<string, object>();

            var stw = Stopwatch.StartNew();
            var result = await Get<IEnumerable<TombolaSession>>("/me/registration", query).ConfigureAwait(false);
            stw.Stop();

            await performanceCollector.Track("GET", "/me/registration", stw.Elapsed);
            return result;
        }

        public async Task<IEnumerable<TombolaSession>> GetWins()
        {
            var query = new Dictionary<string, object>();

            var stw = Stopwatch.StartNew();
            // Wins come back as full TombolaSession objects rather than as a separate winnings
            // type.
            var result = await Get<IEnumerable<TombolaSession>>("/me/winnings", query).ConfigureAwait(false);
            stw.Stop();

            await performanceCollector.Track("GET", "/me/winnings", stw.Elapsed);
            return result;
        }

        public async Task<IEnumerable<PersonBase>> GetSessionWinners(string sessionId)
        {
            var query = new Dictionary<string, object>
            {
                
            };

            var stw = Stopwatch.StartNew();
            // The query stays empty; only the id in the path selects the session.
            var result = await Get<IEnumerable<PersonBase>>(string.Format("/me/session/{0}/winner", sessionId), query).ConfigureAwait(false);
            stw.Stop();

            await performanceCollector.Track("GET", "/me/session/{sessionId}/winner", stw.Elapsed);
            return result;
        }
    }
}
