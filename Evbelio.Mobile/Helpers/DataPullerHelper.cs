/*
 * Plain property bag: nullable flag and new-state markers, validation and single-message switches,
 * two ids and a letter roll size, with no logic.
 */
namespace Evbelio.Mobile.Helpers
{
	public class DataPullerHelper
	{
		internal bool? IsFlag { get; set; }
		internal bool? IsNew { get; set; }

		internal bool IsValidatonSuccess { get; set; }
		internal bool IsSingleMessage { get; set; }

		internal string MsgId { get; set; }
		internal string RecipientEvbelioId { get; set; }

		internal long LetterRollSize { get; set; }
	}
}
