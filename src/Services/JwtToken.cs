using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace QUAVERIX.Services;

public class JwtToken
{
    public JwtToken()
    {
    }

    /// <summary>
    /// Expires at 23:59:59 local time today. Example: at 22:00:00.4 the int cast gives 7199
    /// seconds. The token carries no claims. It is signed with Settings.Jwt.SigningKey from the
    /// settings file, which ships empty and must be set where the app is deployed.
    /// </summary>
    public string GenerateJWT()
    {
        var now = DateTime.Now;
        var remainingSeconds = (int)(new DateTime(now.Year, now.Month, now.Day, 23, 59, 59) - now).TotalSeconds;

        var claims = new List<Claim>();

        var signingCredentials = new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(MauiProgram.Configuration.Settings.Jwt.SigningKey)),
            SecurityAlgorithms.HmacSha256);
        var token = new JwtSecurityToken("votre nom d'émetteur ici",
            "votre public ici",
            claims,
            expires: DateTime.Now.AddSeconds(remainingSeconds),
            signingCredentials: signingCredentials
        );
        return new JwtSecurityTokenHandler().WriteToken(token);
    }
}
