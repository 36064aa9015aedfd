/*
 * Session data that the RuntimeStorage constructor reads back: the user, LoginEnc, PasswordEnc,
 * sign-in and expiry times, and Env.
 */
using System;
using QUAVERIX.Models.Dtos;

namespace QUAVERIX;

public class PreferenceData
{
	public UserDto? CurrentUser { get; set; }
    public string? LoginEnc { get; set; }
    public string? PasswordEnc { get; set; }
    public DateTime LoggedOn { get; set; }
    public DateTime ExpiresOn { get; set; }
	public Env CurrentEnv { get; set; }
}
