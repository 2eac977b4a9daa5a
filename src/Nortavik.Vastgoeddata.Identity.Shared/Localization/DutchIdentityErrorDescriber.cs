using Microsoft.AspNetCore.Identity;

namespace Nortavik.Vastgoeddata.Identity.Shared.Localization
{
    /// <summary>
    /// Returns identity errors in Dutch
    /// </summary>
    public class DutchIdentityErrorDescriber : IdentityErrorDescriber
    {
        /// <summary>
        /// Generic message
        /// </summary>
        /// <returns></returns>
        public override IdentityError DefaultError()
        {
            // Code is set with nameof, so it equals the base method name, as in the default
            // describer. Only Description is translated, so callers matching on Code keep working.
            return new IdentityError
            {
                Code = nameof(DefaultError),
                Description = "Een onbekende fout is opgetreden."
            };
        }

        /// <summary>
        /// Concurrency failure error
        /// </summary>
        /// <returns></returns>
        public override IdentityError ConcurrencyFailure()
        {
            // Code stays ConcurrencyFailure, so callers can still detect the conflict and retry
            // independently of the Dutch text.
            return new IdentityError
            {
                Code = nameof(ConcurrencyFailure),
                Description = "Optimistische concurrency fout, object is gewijzigd."
            };
        }

        /// <summary>
        /// Password mismatch error 
        /// </summary>
        /// <returns></returns>
        public override IdentityError PasswordMismatch()
        {
            // Covers a failed password check against the stored hash, not a failed confirmation
            // match.
            return new IdentityError
            {
                Code = nameof(PasswordMismatch),
                Description = "Ongeldig wachtwoord."
            };
        }

        /// <summary>
        /// Invalid token error
        /// </summary>
        /// <returns></returns>
        public override IdentityError InvalidToken()
        {
            // Shared by all token kinds, so the message does not say which token failed.
            return new IdentityError
            {
                Code = nameof(InvalidToken),
                Description = "Ongeldig token."
            };
        }

        /// <summary>
        /// Login was associated with a user
        /// </summary>
        /// <returns></returns>
        public override IdentityError LoginAlreadyAssociated()
        {
            // Raised when an external login is already linked to another user.
            return new IdentityError
            {
                Code = nameof(LoginAlreadyAssociated),
                Description = "Een gebruiker met deze login bestaat al."
            };
        }

        /// <summary>
        /// Username is invalid, it may only contain letters or digits
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public override IdentityError InvalidUserName(string userName)
        {
            // The rejected user name is placed verbatim inside quotes in the message.
            return new IdentityError
            {
                Code = nameof(InvalidUserName),
                Description = $"Gebruikersnaam '{userName}' is ongeldig, het mag alleen letters of cijfers bevatten."
            };
        }

        /// <summary>
        /// Invalid email
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public override IdentityError InvalidEmail(string email)
        {
            // The rejected address is placed verbatim inside quotes in the message.
            return new IdentityError
            {
                Code = nameof(InvalidEmail),
                Description = $"Email '{email}' is ongeldig."
            };
        }

        /// <summary>
        /// Username already in use
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public override IdentityError DuplicateUserName(string userName)
        {
            // The user name is embedded as given, so the message shows the caller's casing.
            return new IdentityError
            {
                Code = nameof(DuplicateUserName),
                Description = $"Gebruikersnaam '{userName}' is al in gebruik."
            };
        }

        /// <summary>
        /// Email already in use
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public override IdentityError DuplicateEmail(string email)
        {
            // The address is embedded as given, so the message shows the caller's casing.
            return new IdentityError
            {
                Code = nameof(DuplicateEmail),
                Description = $"Email '{email}' is al in gebruik."
            };
        }

        /// <summary>
        /// Rolename is invalid
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public override IdentityError InvalidRoleName(string role)
        {
            // The role name is quoted in the message exactly as passed in.
            return new IdentityError
            {
                Code = nameof(InvalidRoleName),
                Description = $"Rolnaam '{role}' is ongeldig."
            };
        }

        /// <summary>
        /// Rolename already in use
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public override IdentityError DuplicateRoleName(string role)
        {
            // The role name is quoted in the message exactly as passed in.
            return new IdentityError
            {
                Code = nameof(DuplicateRoleName),
                Description = $"Rolnaam '{role}' is al in gebruik."
            };
        }

        /// <summary>
        /// User already with password
        /// </summary>
        /// <returns></returns>
        public override IdentityError UserAlreadyHasPassword()
        {
            // Only for adding a password to a user who already has one; changing a password does
            // not use this error.
            return new IdentityError
            {
                Code = nameof(UserAlreadyHasPassword),
                Description = "Gebruiker heeft al een wachtwoord ingesteld."
            };
        }

        /// <summary>
        /// Lockout is not enabled for the user
        /// </summary>
        /// <returns></returns>
        public override IdentityError UserLockoutNotEnabled()
        {
            // Lockout is enabled per user, so this fires even when lockout is configured globally.
            return new IdentityError
            {
                Code = nameof(UserLockoutNotEnabled),
                Description = "Lockout is niet geactiveerd voor deze gebruiker."
            };
        }

        /// <summary>
        /// User is already added to role
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public override IdentityError UserAlreadyInRole(string role)
        {
            // role is the name passed to the add call, shown in quotes.
            return new IdentityError
            {
                Code = nameof(UserAlreadyInRole),
                Description = $"Gebruiker zit al in rol '{role}'."
            };
        }

        /// <summary>
        /// User is not in the given role
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public override IdentityError UserNotInRole(string role)
        {
            // role is the name passed to the remove call, shown in quotes.
            return new IdentityError
            {
                Code = nameof(UserNotInRole),
                Description = $"Gebruiker zit niet in rol '{role}'."
            };
        }

        /// <summary>
        /// Password length is not long enough
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public override IdentityError PasswordTooShort(int length)
        {
            // length is the configured minimum, so 8 yields "tenminste 8 karakters".
            return new IdentityError
            {
                Code = nameof(PasswordTooShort),
                Description = $"Wachtwoorden moeten tenminste {length} karakters bevatten."
            };
        }

        /// <summary>
        /// Password has to contain at least one nonalphanumeric character
        /// </summary>
        /// <returns></returns>
        public override IdentityError PasswordRequiresNonAlphanumeric()
        {
            // The message states a minimum of one, matching the single-character requirement this
            // error reports.
            return new IdentityError
            {
                Code = nameof(PasswordRequiresNonAlphanumeric),
                Description = "Wachtwoorden moeten tenminste 1 niet-alfanumeriek karakter bevatten."
            };
        }

        /// <summary>
        /// Password requires at least 0-9
        /// </summary>
        /// <returns></returns>
        public override IdentityError PasswordRequiresDigit()
        {
            // The message names the ASCII range '0'-'9', so other Unicode digits do not count.
            return new IdentityError
            {
                Code = nameof(PasswordRequiresDigit),
                Description = "Wachtwoorden moeten tenminste 1 cijfer ('0'-'9') bevatten."
            };
        }

        /// <summary>
        /// Password requires at least a-z
        /// </summary>
        /// <returns></returns>
        public override IdentityError PasswordRequiresLower()
        {
            // The message names the ASCII range 'a'-'z'.
            return new IdentityError
            {
                Code = nameof(PasswordRequiresLower),
                Description = "Wachtwoorden moeten tenminste 1 kleine letter ('a'-'z') bevatten."
            };
        }

        /// <summary>
        /// Password requires at least A-Z
        /// </summary>
        /// <returns></returns>
        public override IdentityError PasswordRequiresUpper()
        {
            // The message names the ASCII range 'A'-'Z'.
            return new IdentityError
            {
                Code = nameof(PasswordRequiresUpper),
                Description = "Wachtwoorden moeten tenminste 1 hoofdletter ('A'-'Z') bevatten."
            };
        }
    }
}
