// Stand-in: replacement of the WelvaFen web service (not the real server): the controllers' logic, one handler per {Controller}/{Method}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using DataObjects.DataBaseObjects;
using DataObjects.ServerModels;
using Newtonsoft.Json;
using PhoneNumbers;
using SharedCommuncationObjects;

namespace WelvaFenServerStandIn
{
    /// <summary>A business of business.json: the BusinessPopupResponse fields plus its region.</summary>
    public class BusinessEntry : BusinessPopupResponse
    {
        public string Region { get; set; }
    }

    /// <summary>What a handler gets: the JSON body, the caller (null for the anonymous methods) and the server's base url.</summary>
    public class Call
    {
        public string Body { get; set; }
        public UserRecord Me { get; set; }
        public string BaseUrl { get; set; }

        public T Read<T>() where T : new()
        {
            return JsonConvert.DeserializeObject<T>(Body ?? string.Empty) ?? new T();
        }
    }

    public class WelvaFenApi
    {
        public const double UnknownTimeZone = -100;

        const States BatteryBits = States.IsBatteryLow | States.IsCharging;
        const States ManualAvailabilityBits = States.ManualAvailabilityStateGreen | States.ManualAvailabilityStateOrange | States.ManualAvailabilityStateRed;
        const States RingerBits = States.RingerModeSilent | States.RingerModeVibrate | States.RingerModeNormal;

        static readonly HashSet<string> Anonymous = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Account/SendVerifyingCodeToDevice", "Account/VerifyPhoneCode", "Account/HelloWorld", "Actions/GetUniformPhoneNumberDetails",
        };

        readonly Store _store;
        readonly SmsGateway _sms;
        readonly List<BusinessEntry> _businesses;
        readonly Dictionary<string, Func<Call, BaseResponse>> _handlers;

        public WelvaFenApi(Store store, SmsGateway sms, List<BusinessEntry> businesses)
        {
            _store = store;
            _sms = sms;
            _businesses = businesses ?? new List<BusinessEntry>();
            _handlers = new Dictionary<string, Func<Call, BaseResponse>>(StringComparer.OrdinalIgnoreCase)
            {
                ["Account/HelloWorld"] = c => Ok(),
                ["Account/SendVerifyingCodeToDevice"] = c => SendVerifyingCode(c.Read<RegisterRequest>()),
                ["Account/VerifyPhoneCode"] = c => VerifyPhoneCode(c.Read<SmsConfirmationRequest>()),
                ["Account/UpdateGcmCode"] = c => Done(() => c.Me.GcmRegistrationId = c.Read<UpdateGcmRequest>().GcmCode),
                ["Account/UpdateVersion"] = c => Done(() => c.Me.AppVersion = c.Read<BaseRequest<int>>().Value),
                ["Account/UpdateToken"] = c => UpdateToken(c),
                ["Actions/GetUniformPhoneNumberDetails"] = c => UniformPhoneNumber(c.Read<UniformPhoneNumberDetailsRequest>()),
                ["Actions/SyncContacts"] = c => SyncContacts(c),
                ["Actions/UpdateAndroidId"] = c => Done(() => c.Me.AndroidId = c.Read<UpdateAndroidId>().AndroidId),
                ["States/UpdateFullState"] = c => UpdateFullState(c),
                ["States/UpdateTimeZone"] = c => Done(() => c.Me.TimeZone = c.Read<BaseRequest<double>>().Value),
                ["States/GetFullState"] = c => Ok(new ResponseState { State = Store.Copy(c.Me.State) }),
                ["States/GetContactsFullStates"] = c => ContactsFullStates(c),
                ["States/DeleteMyInterestedContacts"] = c => Done(() => c.Me.Interests.Clear()),
                ["Crunch/AddCrunch"] = c => SetCrunch(c, true),
                ["Crunch/DeleteCrunch"] = c => SetCrunch(c, false),
                ["Contacts/GetBlackListedContacts"] = c => Ok(new BlackListResponse { PhoneNumbers = c.Me.BlackList.OrderBy(p => p).ToList() }),
                ["Contacts/SetBlackListedContacts"] = c => SetBlackList(c),
                ["Alpha/GetInvitationsUrls"] = c => InvitationUrls(c),
                ["Alpha/GetShareUrl"] = c => ShareUrl(c),
                ["UserPreferences/UpdateIsHideBatteryAndCharging"] = c => Done(() => c.Me.Preferences.IsHideBatteryAndCharging = c.Read<BaseRequest<bool, string>>().Value),
                ["UserPreferences/UpdateIsHideManualAvailability"] = c => Done(() => c.Me.Preferences.IsHideManualAvailability = c.Read<BaseRequest<bool, string>>().Value),
                ["UserPreferences/UpdateIsHideRingerMode"] = c => Done(() => c.Me.Preferences.IsHideRingerMode = c.Read<BaseRequest<bool, string>>().Value),
                ["UserPreferences/UpdateIsHideTimeZone"] = c => Done(() => c.Me.Preferences.IsHideTimeZone = c.Read<BaseRequest<bool, string>>().Value),
                ["UserPreferences/GetUserStatePreferences"] = c => Ok(Store.Copy(c.Me.Preferences)),
                ["BusinessPopup/GetBusinessNumbers"] = c => BusinessNumbers(),
                ["BusinessPopup/GetBusinessDetails"] = c => GetBusinessDetails(c.Read<BusinessPopupRequest>()),
            };
        }

        /// <summary>Phone number of the token's owner, null when the token is missing or unknown.</summary>
        public string CallerOf(string token)
        {
            lock (_store.Sync) return _store.PhoneOfToken(token);
        }

        /// <summary>Answers one call; caller is set to the caller's phone number (null when anonymous).</summary>
        public BaseResponse Handle(string controller, string method, bool isPost, string body, string token, string baseUrl, out string caller)
        {
            string name = controller + "/" + method;
            lock (_store.Sync)
            {
                caller = _store.PhoneOfToken(token);
                Func<Call, BaseResponse> handler;
                bool getAllowed = string.Equals(name, "Account/HelloWorld", StringComparison.OrdinalIgnoreCase);
                if (!_handlers.TryGetValue(name, out handler) || (!isPost && !getAllowed))
                {
                    return Fail("UnknownMethod");
                }
                UserRecord me = _store.FindUser(caller);
                if (me == null && !Anonymous.Contains(name))
                {
                    return Fail("Unauthorized");
                }
                try
                {
                    BaseResponse response = handler(new Call { Body = body, Me = me, BaseUrl = baseUrl });
                    if (response.RegisterInfo != null && !string.IsNullOrEmpty(response.RegisterInfo.AccessToken))
                    {
                        caller = _store.PhoneOfToken(response.RegisterInfo.AccessToken);
                    }
                    return response;
                }
                catch (JsonException ex)
                {
                    return Fail("BadRequest: " + ex.Message);
                }
                catch (Exception ex)
                {
                    return Fail("ServerError: " + ex.Message);
                }
            }
        }

        // ---------------- Account ----------------

        BaseResponse SendVerifyingCode(RegisterRequest request)
        {
            if (string.IsNullOrWhiteSpace(request.PhoneNumber))
            {
                return Fail("MissingPhoneNumber");
            }
            string phone = Phones.Key(request.PhoneNumber, null);
            string code = RandomNumberGenerator.GetInt32(0, 10000).ToString("D4");
            _store.CodeByPhone[phone] = code;
            _store.DeviceTypeByPhone[phone] = request.DeviceType;
            _sms.SendCode(phone, code);
            return Ok(new SendPhoneVerificationResponse { RequestId = Guid.NewGuid().ToString(), SmsResponseStatus = NexmoSmsStatus.Success });
        }

        BaseResponse VerifyPhoneCode(SmsConfirmationRequest request)
        {
            string phone = Phones.Key(request.PhoneNumber, null);
            string code;
            if (string.IsNullOrEmpty(request.UserEnteredVerificationCode) || !_store.CodeByPhone.TryGetValue(phone, out code)
                || code != request.UserEnteredVerificationCode.Trim())
            {
                return new BaseResponse<VerifyPhoneResponse>
                {
                    Status = BaseResponse.ResponseStatus.Failure,
                    OperationComment = "WrongCode",
                    Content = new VerifyPhoneResponse { SmsResponseStatus = NexmoSmsStatus.CodeDoesntMatch },
                };
            }
            _store.CodeByPhone.Remove(phone);
            UserRecord user = _store.FindUser(phone);
            if (user == null)
            {
                user = new UserRecord { PhoneNumber = phone };
                _store.Users[phone] = user;
            }
            string deviceType;
            _store.DeviceTypeByPhone.TryGetValue(phone, out deviceType);
            user.RegisteredAt = DateTime.UtcNow;
            user.DeviceType = request.DeviceType ?? deviceType ?? user.DeviceType;
            user.GcmRegistrationId = request.GcmRegistrationId ?? user.GcmRegistrationId;
            user.AndroidId = request.AndroidId ?? user.AndroidId;
            user.TimeZone = request.MyTimeZone ?? user.TimeZone;
            if (request.AppVersionCode != 0) user.AppVersion = request.AppVersionCode;
            if (!string.IsNullOrEmpty(request.StateText))
            {
                long now = DateTime.UtcNow.Ticks;
                user.State = user.State ?? new StateByBitsRequest { PhoneNumber = phone, UpdateDate = now };
                user.State.StateText = request.StateText;
                user.State.TextUpdateDate = now;
                user.State.DeviceType = user.DeviceType;
                user.State.GcmRegistrationId = user.GcmRegistrationId;
            }
            BaseResponse<VerifyPhoneResponse> response = Ok(new VerifyPhoneResponse { SmsResponseStatus = NexmoSmsStatus.Success });
            response.RegisterInfo = new RegisterInfo { AccessToken = _store.IssueToken(phone) };
            return response;
        }

        BaseResponse UpdateToken(Call c)
        {
            UpdateTokenRequest request = c.Read<UpdateTokenRequest>();
            c.Me.GcmRegistrationId = request.GcmRegistrationId ?? c.Me.GcmRegistrationId;
            c.Me.DeviceType = request.DeviceType ?? c.Me.DeviceType;
            return new BaseResponse { Status = BaseResponse.ResponseStatus.OK, RegisterInfo = new RegisterInfo { AccessToken = _store.IssueToken(c.Me.PhoneNumber) } };
        }

        // ---------------- Actions ----------------

        static BaseResponse UniformPhoneNumber(UniformPhoneNumberDetailsRequest request)
        {
            string region = string.IsNullOrWhiteSpace(request.Region) ? Phones.RegionOfCountryCode(request.CountryNumber) : request.Region;
            PhoneNumber parsed = Phones.Parse(request.PhoneNumber, region);
            if (parsed == null)
            {
                return Fail("UnparseablePhoneNumber");
            }
            return Ok(new UniformPhoneNumberDetails { PhoneNumber = Phones.ToE164(request.PhoneNumber, region), NumberForDisplay = Phones.ForDisplay(parsed) });
        }

        BaseResponse SyncContacts(Call c)
        {
            SyncContactsRequest request = c.Read<SyncContactsRequest>();
            UserRecord me = c.Me;
            me.Region = string.IsNullOrWhiteSpace(request.Region) ? me.Region : request.Region.Trim().ToUpperInvariant();
            me.Contacts = request.Contacts ?? new List<ContactWithOriginalNumbers>();
            me.Recents = request.RecentsList ?? new List<string>();
            me.Favorites = request.FavoritesList ?? new List<string>();
            var contacts = new List<ContactWithPhoneNumbers>();
            foreach (ContactWithOriginalNumbers contact in me.Contacts)
            {
                var result = new ContactWithPhoneNumbers { Id = contact.ID, PhoneNumbers = new List<FullPhoneNumber>() };
                foreach (string number in contact.Numbers ?? new string[0])
                {
                    PhoneNumber parsed = Phones.Parse(number, me.Region);
                    string normalized = Phones.ToE164(number, me.Region) ?? string.Empty;
                    UserRecord owner = _store.FindUser(normalized);
                    result.PhoneNumbers.Add(new FullPhoneNumber
                    {
                        Number = number,
                        NormalizedNumber = normalized,
                        IsMobile = parsed != null && Phones.IsMobile(parsed),
                        IsInWelvafen = owner != null,
                    });
                    result.DeviceType = result.DeviceType ?? (owner == null ? null : owner.DeviceType ?? SharedCommuncationObjects.DeviceType.Unknown);
                }
                contacts.Add(result);
            }
            return Ok(new ContactsResponse { Contacts = contacts });
        }

        // ---------------- States ----------------

        static BaseResponse UpdateFullState(Call c)
        {
            StateByBitsRequest request = c.Read<StateByBitsRequest>();
            UserRecord me = c.Me;
            StateByBitsRequest state = me.State ?? new StateByBitsRequest();
            state.PhoneNumber = me.PhoneNumber;
            state.FullState = request.FullState;
            state.IsManualAvailabilityUpdated = request.IsManualAvailabilityUpdated;
            state.UpdateDate = request.UpdateDate;
            me.DeviceType = request.DeviceType ?? me.DeviceType;
            me.GcmRegistrationId = request.GcmRegistrationId ?? me.GcmRegistrationId;
            state.DeviceType = me.DeviceType;
            state.GcmRegistrationId = me.GcmRegistrationId;
            if (request.TextUpdateDate != null)
            {
                state.StateText = request.StateText;
                state.TextUpdateDate = request.TextUpdateDate;
            }
            if (request.AvailabilityUpdateDate != null) state.AvailabilityUpdateDate = request.AvailabilityUpdateDate;
            me.State = state;
            return Ok();
        }

        BaseResponse ContactsFullStates(Call c)
        {
            RequestContactsStates request = c.Read<RequestContactsStates>();
            UserRecord me = c.Me;
            string region = RegionOf(me);
            List<string> wanted = (request.PhoneNumbers ?? new List<string>()).Select(n => Phones.Key(n, region)).Where(n => n.Length > 0).Distinct().ToList();
            me.Interests.UnionWith(wanted);
            foreach (string number in request.PhoneNumbersToRemove ?? new List<string>()) me.Interests.Remove(Phones.Key(number, region));
            var states = new List<State>();
            foreach (string number in wanted)
            {
                UserRecord owner = _store.FindUser(number);
                if (owner == null || owner.State == null || owner.BlackList.Contains(me.PhoneNumber)) continue; // no state, or black-listed the caller
                StateByBitsRequest stored = owner.State;
                var state = new State
                {
                    PhoneNumber = owner.PhoneNumber,
                    FullState = stored.FullState,
                    IsManualAvailabilityUpdated = stored.IsManualAvailabilityUpdated,
                    UpdateDate = stored.UpdateDate,
                    StateText = stored.StateText,
                    TextUpdateDate = stored.TextUpdateDate,
                    AvailabilityUpdateDate = stored.AvailabilityUpdateDate,
                    DeviceType = owner.DeviceType,
                    TimeZone = owner.TimeZone ?? UnknownTimeZone,
                    AppVersionCode = owner.AppVersion,
                    IsCrunchedByMe = _store.CrunchList.Any(k => k.CruncherPhoneNumber == me.PhoneNumber && k.TargetCrunchPhoneNumber == owner.PhoneNumber),
                };
                UserStatePreferencesResponse hide = owner.Preferences;
                if (hide.IsHideBatteryAndCharging) state.Remove(BatteryBits);
                if (hide.IsHideManualAvailability) state.Remove(ManualAvailabilityBits);
                if (hide.IsHideRingerMode) state.Remove(RingerBits);
                if (hide.IsHideTimeZone) state.TimeZone = UnknownTimeZone;
                states.Add(state);
            }
            return Ok(states);
        }

        // ---------------- Crunch, Contacts ----------------

        BaseResponse SetCrunch(Call c, bool add)
        {
            CrunchRequest request = c.Read<CrunchRequest>();
            if (string.IsNullOrWhiteSpace(request.OnPhone))
            {
                return Fail("MissingPhoneNumber");
            }
            string target = Phones.Key(request.OnPhone, RegionOf(c.Me));
            _store.CrunchList.RemoveAll(k => k.CruncherPhoneNumber == c.Me.PhoneNumber && k.TargetCrunchPhoneNumber == target);
            if (add)
            {
                _store.CrunchList.Add(new Crunch
                {
                    CruncherPhoneNumber = c.Me.PhoneNumber,
                    TargetCrunchPhoneNumber = target,
                    DeviceType = c.Me.DeviceType,
                    GcmRegistrationId = c.Me.GcmRegistrationId,
                });
            }
            return Ok();
        }

        static BaseResponse SetBlackList(Call c)
        {
            BlackListRequest request = c.Read<BlackListRequest>();
            string region = string.IsNullOrWhiteSpace(request.Region) ? RegionOf(c.Me) : request.Region;
            foreach (PhoneBlacklistState item in request.PhoneBlacklistState ?? new List<PhoneBlacklistState>())
            {
                string phone = Phones.Key(item.Phone, region);
                if (phone.Length > 0 && item.IsBlackListed) c.Me.BlackList.Add(phone);
                if (phone.Length > 0 && !item.IsBlackListed) c.Me.BlackList.Remove(phone);
            }
            return Ok();
        }

        // ---------------- Alpha ----------------

        BaseResponse InvitationUrls(Call c)
        {
            GetInvitationUrlsRequest request = c.Read<GetInvitationUrlsRequest>();
            string region = string.IsNullOrWhiteSpace(request.ContactRegion) ? RegionOf(c.Me) : request.ContactRegion;
            var urls = new List<string>();
            foreach (string invitee in request.Invitees ?? new List<string>())
            {
                var invitation = new Invitation
                {
                    Id = _store.NextInvitationId(),
                    Inviter = c.Me.PhoneNumber,
                    Invitee = Phones.Key(invitee, region),
                    LinkActivate = false,
                    UniqueKey = Store.RandomKey(8),
                };
                _store.InvitationList.Add(invitation);
                urls.Add(c.BaseUrl + "/Invite/" + invitation.UniqueLinkKey);
            }
            return Ok(urls);
        }

        BaseResponse ShareUrl(Call c)
        {
            ShareCode share = _store.ShareCodeList.FirstOrDefault(s => s.Inviter == c.Me.PhoneNumber);
            if (share == null)
            {
                share = new ShareCode { Id = _store.ShareCodeList.Count + 1, Inviter = c.Me.PhoneNumber, UniqueKey = Store.RandomKey(8), LinkActivate = true };
                _store.ShareCodeList.Add(share);
            }
            return Ok(c.BaseUrl + "/Share/" + share.UniqueLinkKey);
        }

        // ---------------- BusinessPopup ----------------

        BaseResponse BusinessNumbers()
        {
            return Ok(_businesses.Select(b => new BusinessNumbersResponse { NormalizedNumber = Phones.Key(b.Phone, b.Region), Region = b.Region }).ToList());
        }

        BaseResponse GetBusinessDetails(BusinessPopupRequest request)
        {
            string wanted = Phones.ToE164(request.BusinessPhoneNumber, request.Region);
            BusinessEntry found = _businesses.FirstOrDefault(b => wanted != null && Phones.Key(b.Phone, b.Region) == wanted);
            // copied through JSON so the answer holds exactly the BusinessPopupResponse fields
            return found == null ? Fail("UnknownBusiness") : Ok(Store.Copy<BusinessPopupResponse>(found));
        }

        // ---------------- helpers ----------------

        static string RegionOf(UserRecord user) => user.Region ?? Phones.RegionOf(user.PhoneNumber);

        static BaseResponse Done(Action action)
        {
            action();
            return Ok();
        }

        static BaseResponse Ok() => new BaseResponse { Status = BaseResponse.ResponseStatus.OK };

        static BaseResponse<T> Ok<T>(T content) => new BaseResponse<T> { Status = BaseResponse.ResponseStatus.OK, Content = content };

        static BaseResponse Fail(string why) => new BaseResponse { Status = BaseResponse.ResponseStatus.Failure, OperationComment = why };
    }
}
