// Stand-in for Android.Database.ICursor (Mono.Android): the rows a content query gives.
namespace Android.Database
{
	public interface ICursor
	{
		bool MoveToFirst();
		int GetColumnIndexOrThrow(string columnName);
		string GetString(int columnIndex);
		void Close();
	}
}
