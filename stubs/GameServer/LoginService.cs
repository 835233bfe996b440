// Stand-in for the game's login server: accounts with BCrypt digests, guests, registration, upgrades, passwords, codes.
using System;
using System.Text.RegularExpressions;
using Protocols;

namespace StandInServer
{
    internal sealed class LoginService : Service
    {
        public LoginService(GameServer server) : base(server)
        {
            On<ReqCheckVersion>(OnCheckVersion);
            On<ReqPreLogin>(OnPreLogin);
            On<ReqLogin>(OnLogin);
            On<ReqPreRegister>(OnPreRegister);
            On<ReqRegister>(OnRegister);
            On<ReqGetVerifycode>(OnGetVerifycode);
            On<ReqPreAccountUpgrade>(OnPreAccountUpgrade);
            On<ReqAccountUpgrade>(OnAccountUpgrade);
            On<ReqPreChangePassword>(OnPreChangePassword);
            On<ReqChangePassword>(OnChangePassword);
        }

        private bool VersionTooOld(string version)
        {
            Version have, need;
            return Server.MinClientVersion != null && (!Version.TryParse(version, out have) || !Version.TryParse(Server.MinClientVersion, out need) || have < need);
        }

        private void OnCheckVersion(Connection c, ReqCheckVersion req, uint serial)
        {
            c.Send(new AckCheckVersion
            {
                error_code = VersionTooOld(req.version) ? VersionError.VersionNeedUpgrade : VersionError.None,
                maintaining_time = Server.MaintainingTime,
                duration_time = Server.MaintenanceMinutes,
            }, serial);
        }

        private Account NewAccount(string name, AccountType type, string password)
        {
            string salt = BCrypt.Net.BCrypt.GenerateSalt();
            var account = new Account { Name = name, Type = type, Salt = salt, Hash = BCrypt.Net.BCrypt.HashPassword(password, salt), PlayerId = State.NewPlayer().Id };
            State.Accounts.Add(name, account);
            return account;
        }

        // Guests without an account get a new one; sign-in platforms log in with their user id. An unknown
        // account still gets a salt, so the answer does not tell which accounts exist; ReqLogin refuses it.
        private void OnPreLogin(Connection c, ReqPreLogin req, uint serial)
        {
            var ack = new AckPreLogin { accountType = req.accountType, timestamp = GameServer.Now() };
            Account account;
            State.Accounts.TryGetValue(req.account ?? string.Empty, out account);
            if (req.accountType == AccountType.Guest)
            {
                if (string.IsNullOrEmpty(req.account))
                {
                    account = NewAccount("guest" + State.NextId(), AccountType.Guest, string.Empty);
                }
                else if (account == null || account.Type != AccountType.Guest || account.Bound)
                {
                    c.Send(new AckPreLogin { error_code = LoginError.AccountOrPasswordFail, accountType = req.accountType }, serial);
                    return;
                }
                ack.guest_id = account.Name;
            }
            else if (account == null && !string.IsNullOrEmpty(req.account)
                && (req.accountType == AccountType.GooglePlay || req.accountType == AccountType.GameCenter || req.accountType == AccountType.Facebook))
            {
                account = NewAccount(req.account, req.accountType, string.Empty);
            }
            ack.salt = account != null ? account.Salt : BCrypt.Net.BCrypt.GenerateSalt();
            c.Timestamp = ack.timestamp;
            c.Send(ack, serial);
        }

        // digest = BCrypt(BCrypt(password, salt) + timestamp of the pre-login).
        private void OnLogin(Connection c, ReqLogin req, uint serial)
        {
            Account account;
            var ack = new AckLogin();
            if (!State.Accounts.TryGetValue(req.account ?? string.Empty, out account) || account.Bound)
            {
                ack.error_code = LoginError.AccountNotExist;
            }
            else if (c.Timestamp == 0 || !BCrypt.Net.BCrypt.Verify(account.Hash + c.Timestamp, req.digest ?? string.Empty))
            {
                ack.error_code = LoginError.PasswordError;
            }
            else if (VersionTooOld(req.version))
            {
                ack.error_code = LoginError.UnrecognizedClient;
                c.Send(new AckCheckVersion { error_code = VersionError.VersionNeedUpgrade });
            }
            else
            {
                Player player = State.FindPlayer(account.PlayerId);
                player.Token = Guid.NewGuid().ToString("N");
                ack.worldsvr_ip = GameServer.Host;
                ack.worldsvr_port = Server.WorldPort;
                ack.id = player.Id;
                ack.token = player.Token;
            }
            c.Timestamp = 0;
            c.Send(ack, serial);
        }

        // Account names as the client checks them (ServerConnectManager.CheckaccountFormat).
        private static bool AccountFormat(string account)
        {
            return account != null && Regex.IsMatch(account, "^[a-zA-Z0-9_-]{6,16}$");
        }

        private void OnPreRegister(Connection c, ReqPreRegister req, uint serial)
        {
            var ack = new AckPreRegister();
            if (!AccountFormat(req.account))
            {
                ack.error_code = AccountError.AccountFormatError;
            }
            else if (State.Accounts.ContainsKey(req.account))
            {
                ack.error_code = AccountError.AccountExist;
            }
            else
            {
                ack.salt = c.PendingSalt = BCrypt.Net.BCrypt.GenerateSalt();
                c.PendingAccount = req.account;
            }
            c.Send(ack, serial);
        }

        // A code that was sent for the account must come back with the registration.
        private void OnRegister(Connection c, ReqRegister req, uint serial)
        {
            var ack = new AckRegister();
            string code;
            if (req.account != c.PendingAccount || c.PendingSalt == null)
            {
                ack.error_code = AccountError.AccountOrPasswordError;
            }
            else if (State.Accounts.ContainsKey(req.account))
            {
                ack.error_code = AccountError.AccountExist;
            }
            else if (State.Codes.TryGetValue(req.account, out code) && code != req.verifycode)
            {
                ack.error_code = AccountError.VerifyCodeNotEqual;
            }
            else
            {
                State.Accounts.Add(req.account, new Account { Name = req.account, Type = AccountType.SelreZo, Salt = c.PendingSalt, Hash = req.password, PlayerId = State.NewPlayer().Id });
                State.Codes.Remove(req.account);
                c.PendingAccount = c.PendingSalt = null;
            }
            c.Send(ack, serial);
        }

        // The stand-in has no mail: the code is written to the server's console. One code a minute per account.
        private void OnGetVerifycode(Connection c, ReqGetVerifycode req, uint serial)
        {
            var ack = new AckGetVerifycode();
            long last;
            if (string.IsNullOrEmpty(req.account))
            {
                ack.error_code = VerifyCodeError.PhoneNumberError;
            }
            else if (State.CodeTimes.TryGetValue(req.account, out last) && GameServer.Now() - last < 60000)
            {
                ack.error_code = VerifyCodeError.SendTooOften;
            }
            else
            {
                string code = Server.Random.Next(100000, 1000000).ToString();
                State.Codes[req.account] = code;
                State.CodeTimes[req.account] = GameServer.Now();
                Console.WriteLine("Verification code for " + req.account + ": " + code);
            }
            c.Send(ack, serial);
        }

        private void OnPreAccountUpgrade(Connection c, ReqPreAccountUpgrade req, uint serial)
        {
            var ack = new AckPreAccountUpgrade();
            if (string.IsNullOrEmpty(req.account_id) || State.Accounts.ContainsKey(req.account_id))
            {
                ack.error_code = AccountUpgradeError.NicknameExist;
            }
            else
            {
                ack.salt = c.PendingSalt = BCrypt.Net.BCrypt.GenerateSalt();
                c.PendingAccount = req.account_id;
            }
            c.Send(ack, serial);
        }

        // The guest's player goes over to the new account; the guest account is bound.
        private void OnAccountUpgrade(Connection c, ReqAccountUpgrade req, uint serial)
        {
            var ack = new AckAccountUpgrade();
            Account guest;
            if (req.account_id != c.PendingAccount || State.Accounts.ContainsKey(req.account_id))
            {
                ack.error_code = AccountUpgradeError.NicknameExist;
            }
            else if (!State.Accounts.TryGetValue(req.guest_id ?? string.Empty, out guest) || guest.Type != AccountType.Guest || guest.Bound)
            {
                ack.error_code = AccountUpgradeError.EquipmentError;
            }
            else
            {
                guest.Bound = true;
                State.Accounts.Add(req.account_id, new Account { Name = req.account_id, Type = req.accountType, Salt = c.PendingSalt, Hash = req.account_digest, PlayerId = guest.PlayerId });
                c.PendingAccount = c.PendingSalt = null;
            }
            c.Send(ack, serial);
        }

        private void OnPreChangePassword(Connection c, ReqPreChangePassword req, uint serial)
        {
            var ack = new AckPreChangePassword();
            string code;
            if (!State.Accounts.ContainsKey(req.account_id ?? string.Empty) || !State.Codes.TryGetValue(req.account_id, out code) || code != req.verifycode)
            {
                ack.error_code = ChangePasswordError.SameAccount;
            }
            else
            {
                State.Codes.Remove(req.account_id);
                ack.salt = c.PendingSalt = BCrypt.Net.BCrypt.GenerateSalt();
                c.PendingAccount = req.account_id;
            }
            c.Send(ack, serial);
        }

        private void OnChangePassword(Connection c, ReqChangePassword req, uint serial)
        {
            var ack = new AckChangePassword();
            if (req.account_id != c.PendingAccount || c.PendingSalt == null)
            {
                ack.error_code = ChangePasswordError.SameAccount;
            }
            else
            {
                Account account = State.Accounts[req.account_id];
                account.Salt = c.PendingSalt;
                account.Hash = req.newPassword;
                c.PendingAccount = c.PendingSalt = null;
            }
            c.Send(ack, serial);
        }
    }
}
