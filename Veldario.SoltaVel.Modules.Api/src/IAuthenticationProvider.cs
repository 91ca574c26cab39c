namespace Veldario.SoltaVel.Modules.Api
{
	/// <summary>
	/// Определяет провайдер аутентификации с использованием логина и пароля пользователя
	/// </summary>
	public interface IAuthenticationProvider
	{
		/// <summary>
		/// Вызывается для валидации имени и пароля пользователя
		/// </summary>
		/// <param name="username">Имя пользователя</param>
		/// <param name="password">Пароль</param>
		/// <returns>Возвращает истину, если переданные имя и пароль проходят валидацию</returns>
		bool ValidateCredentials(string username, string password);
	}
}
