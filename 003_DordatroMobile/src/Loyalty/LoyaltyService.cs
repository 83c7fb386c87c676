/*
 * Wraps a loyalty HTTP API. Each public method builds a relative path, and sometimes query values
 * or a JSON body, then calls the base class's Get, Post or Put. It times that call with a
 * Stopwatch and passes the HTTP method, a templated path and the elapsed time to the performance
 * collector before returning the deserialized result. The constructor checks its arguments, hands
 * the URL and authentication provider to the base, and puts in a NullPerformanceCollector when
 * none is given. Welcome tour steps are kept in an in-memory cache owned by the instance; no other
 * result is cached.
 */
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Dordatro.Mobile.CustomerMaster;

namespace Dordatro.Mobile.Loyalty
{
	public class LoyaltyService : HttpServiceBase
	{
		/// <summary>
		/// Key under which GetWelcomeTourSteps stores the steps in this instance's cache.
		/// </summary>
		private const string WelcomeTourStepsCacheKey = "WELCOMESTEPS";

		protected readonly IAuthenticationProvider _authenticationProvider;

		protected readonly IPerformanceCollector performanceCollector;

		protected readonly ICache cache;

		public LoyaltyService(string loyaltyUrl, IAuthenticationProvider authenticationProvider, IPerformanceCollector performanceCollector) : base(loyaltyUrl, authenticationProvider)
		{
			if (string.IsNullOrEmpty(loyaltyUrl))
			{
				throw new ArgumentNullException("loyaltyUrl");
			}
			if (authenticationProvider == null)
			{
				throw new ArgumentNullException("authenticationProvider");
			}
			this._authenticationProvider = authenticationProvider;
			// A null collector is replaced so that every method can call Track with no null check.
			if (performanceCollector == null)
			{
				this.performanceCollector = new NullPerformanceCollector();
			}
			else
			{
				this.performanceCollector = performanceCollector;
			}
			// The cache is created per instance, so cached steps last only as long as this service
			// object and are not shared with other instances.
			this.cache = new DictionaryCache();
		}

		public async Task<SignUpResult> SignUp(SignUpInformationBase signup)
		{
			SignUpResult signUp;
			if (signup == null)
			{
				throw new ArgumentNullException("signup");
			}
			else
			{
				// Enums are written by name rather than as numbers through StringEnumConverter.
				JsonSerializer s = new JsonSerializer();
				s.Converters.Add(new StringEnumConverter());
				JObject input = JObject.FromObject(signup, s);
				// The AdditionalData properties are lifted to the top level of the body. For
				// example, {"Email":"a","AdditionalData":{"Zip":"1"}} is sent as
				// {"Email":"a","Zip":"1"}.
				JObject additionalData = JObject.FromObject(signup.AdditionalData, s);
				((JContainer)input).Merge(additionalData);
				input.Remove("AdditionalData");
				string inputBody = input.ToString();
				SignUpResult response = null;
				Stopwatch sw = Stopwatch.StartNew();
				// Sign-up data is posted to the /login path.
				response = await base.Post<SignUpResult>("/login", inputBody).ConfigureAwait(false);
				sw.Stop();
				// Track runs only after Post returns, so a failed request throws before anything
				// is recorded.
				await this.performanceCollector.Track("POST", "/login", sw.Elapsed);
				signUp = response;
			}
			return signUp;
		}

		public async Task<IEnumerable<WelcomeTourStep>> GetWelcomeTourSteps()
		{
			IEnumerable<WelcomeTourStep> tourSteps;
			// On a cache hit the method returns with no request and no timing entry.
			if (this.cache.Contains("WELCOMESTEPS"))
			{
				tourSteps = (IEnumerable<WelcomeTourStep>)this.cache.Get<IEnumerable<WelcomeTourStep>>("WELCOMESTEPS");
			}
			else
			{
				Stopwatch sw = Stopwatch.StartNew();
				IEnumerable<WelcomeTourStep> response = await base.Get<IEnumerable<WelcomeTourStep>>("/loyaltyprogram/welcometoursteps", null).ConfigureAwait(false);
				sw.Stop();
				await this.performanceCollector.Track("GET", "/loyaltyprogram/welcometoursteps", sw.Elapsed);
				// The response is stored so that later calls on this instance skip the request.
				this.cache.Put<IEnumerable<WelcomeTourStep>>(LoyaltyService.WelcomeTourStepsCacheKey, response);
				tourSteps = response;
			}
			return tourSteps;
		}

		public async Task<IEnumerable<Voucher>> GetVouchers(string personExternalId, VoucherStatus status = VoucherStatus.Usable)
		{
			// Vouchers are requested sorted by end date, newest first. The status goes by its enum
			// name, so the default sends status=Usable.
			Dictionary<string, object> values = new Dictionary<string, object>();
			values.Add("sort", (object)"enddate");
			values.Add("sortDirection", (object)"descending");
			values.Add("status", (object)status.ToString());
			Dictionary<string, object> data = values;
			IEnumerable<Voucher> response = null;
			Stopwatch sw = Stopwatch.StartNew();
			response = await base.Get<IEnumerable<Voucher>>(string.Format("/loyaltyMember/{0}/loyaltyvoucher", new object[]
			{
				personExternalId
			}), data).ConfigureAwait(false);
			sw.Stop();
			// The path is tracked as a template rather than with the real id, so timings for
			// different members fall under one entry.
			await this.performanceCollector.Track("GET", "/loyaltyMember/{personExternalId}/loyaltyvoucher", sw.Elapsed);
			return response;
		}

		public async Task<IEnumerable<ImmediateBenefit>> GetImmediateBenefits(string loyaltyProgramId, bool isOnlyValid = true)
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			values.Add("sort", (object)"enddate");
			values.Add("sortDirection", (object)"descending");
			// bool.ToString gives "True" or "False" with a capital letter.
			values.Add("isOnlyValid", (object)isOnlyValid.ToString());
			Dictionary<string, object> data = values;
			IEnumerable<ImmediateBenefit> response = null;
			Stopwatch sw = Stopwatch.StartNew();
			response = await base.Get<IEnumerable<ImmediateBenefit>>(string.Format("/loyaltyProgram/{0}/immediatebenefit", new object[]
			{
				loyaltyProgramId
			}), data).ConfigureAwait(false);
			sw.Stop();
			await this.performanceCollector.Track("GET", "/loyaltyProgram/{loyaltyProgramId}/immediatebenefit", sw.Elapsed);
			return response;
		}

		/// <summary>
		/// This overload queries a member rather than a program, and the validity filter is written
		/// into the path instead of the query dictionary.
		/// </summary>
		public async Task<IEnumerable<ImmediateBenefit>> GetImmediateBenefits(string personExternalId)
		{
			IEnumerable<ImmediateBenefit> immediate;
			Stopwatch sw = Stopwatch.StartNew();
			IEnumerable<ImmediateBenefit> response = await base.Get<IEnumerable<ImmediateBenefit>>(string.Format("/loyaltymember/{0}/immediatebenefit?isValidOnly=true", new object[]
			{
				personExternalId
			}), null);
			sw.Stop();
			await this.performanceCollector.Track("GET", "/loyaltymember/{personExternalId}/immediatebenefit?isValidOnly=true", sw.Elapsed);
			immediate = response;
			return immediate;
		}

		public async Task UseVoucher(string voucherCode)
		{
			// Both null and empty codes are rejected before any request is made.
			if (string.IsNullOrEmpty(voucherCode))
			{
				throw new ArgumentNullException("voucherCode");
			}
			else
			{
				Stopwatch sw = Stopwatch.StartNew();
				await base.Put(string.Format("/loyaltyvoucher/{0}", new object[]
				{
					voucherCode
				}), null, string.Empty).ConfigureAwait(false);
				sw.Stop();
				await this.performanceCollector.Track("PUT", "/loyaltyvoucher/{voucherCode}", sw.Elapsed);
			}
		}

		public async Task<PurseInformation> GetPurse(string personExternalId)
		{
			PurseInformation purse;
			Stopwatch sw = Stopwatch.StartNew();
			PurseInformation response = await base.Get<PurseInformation>(string.Format("/loyaltypurse/loyaltyMember/{0}", new object[]
			{
				personExternalId
			}), null);
			sw.Stop();
			await this.performanceCollector.Track("GET", "/loyaltypurse/loyaltyMember/{personExternalId}", sw.Elapsed);
			purse = response;
			return purse;
		}

		public async Task<PurseTransaction> UsePurse(string personExternalId, double amount)
		{
			// The body is a single property; for example, an amount of 12.5 becomes
			// {"value":12.5}.
			string input = JsonConvert.SerializeObject(new
			{
				value = amount
			});
			PurseTransaction response = null;
			Stopwatch sw = Stopwatch.StartNew();
			response = await base.Post<PurseTransaction>(string.Format("/loyaltypurse/loyaltymember/{0}", new object[]
			{
				personExternalId
			}), input).ConfigureAwait(false);
			sw.Stop();
			await this.performanceCollector.Track("POST", "/loyaltypurse/loyaltymember/{personExternalId}", sw.Elapsed);
			return response;
		}
	}
}
