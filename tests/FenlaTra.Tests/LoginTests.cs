/*
 * Follows the login path from start to finish. A connection string is built, encrypted for storage
 * and decrypted back into PublicVariable.mainConnectionString; then the seeded administrator is
 * found, given an entry log and logged out. Wrong credentials and an unreachable server are
 * refused.
 */
namespace FenlaTra.Tests
{
    public class LoginTests : Database
    {
        [Fact]
        public void ServerParametersAreStoredEncryptedAndTheAdministratorLogsInAndOut()
        {
            // WindowSetServerParametr: build, check and encrypt the connection string.
            Result res = Bconnect.buildEntityConnectionString(host, name, user, password);
            Assert.True(res.ok);
            string stored = CryptionAlgorithm.EncryptTextUsingUTF8(res.message);
            // The encrypted form must not contain the plain password.
            Assert.DoesNotContain(password, stored);

            // WindowLogin: decrypt, read the settings, find the user, write the entry log.
            PublicVariable.mainConnectionString = CryptionAlgorithm.DecryptTextUsingUTF8(stored);
            // No settings have been saved yet, so getSetting returns null.
            Assert.Null(new BSetting().getSetting());
            EUser u = new BUser().findUser("admin", "admin");
            Assert.Equal(userType.Admin, u.type);
            Assert.True(u.access.contract && u.access.report);
            Assert.Equal("مدیر", new BPersonel().readById(u.personel.id).name);
            Assert.True(new BUserLog().createLog(new EUserLog { computerName = "pc", enterDate = "1403/01/10-08:00:00" }, u.id).ok);

            // MainWindow.exit
            new BUserLog().updateLogout(u.id);
            // Logout stamps exit_date on the open log and leaves its enter_date unchanged.
            Assert.Equal("1403/01/10-08:00:00", Sql("SELECT enter_date FROM user_log WHERE exit_date IS NOT NULL"));
        }

        [Fact]
        public void AWrongPasswordOrAnUnreachableServerIsRefused()
        {
            Assert.Null(new BUser().findUser("admin", "wrong"));
            // Port 1 on the local host cannot be reached, so the result is not ok and its message
            // carries the error text.
            Result res = Bconnect.buildEntityConnectionString("127.0.0.1:1", name, user, password);
            Assert.False(res.ok);
            Assert.NotEmpty(res.message);
        }
    }
}
