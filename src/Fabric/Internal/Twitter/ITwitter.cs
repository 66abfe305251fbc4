namespace Fabric.Internal.Twitter
{
	/// <summary>
	///  An object that exposes most, if not all, of the Twitter kit's core functionality.
	///  Can be used to authenticate and log in to Twitter, post to Twitter,
	///  and get info about the current user session.
	/// </summary>
	internal interface ITwitter
	{
		#region Auth

		void LogIn();

		void LogOut();

		#endregion

		#region Session Info

		/// <summary>
		/// RequestEmail and Compose take a TwitterSession, such as the one Session returns.
		/// </summary>
		Fabric.Twitter.TwitterSession Session();

		void RequestEmail(Fabric.Twitter.TwitterSession session);

		#endregion

		#region Post Composer

		void Compose(Fabric.Twitter.TwitterSession session, Fabric.Twitter.Card card, string[] hashtags);
		#endregion
	}
}
