/*
 * Nullable optional settings that default to 30, 30 and false unless assigned.
 */
namespace SOLBENO
{
    public class SOLVIRIA_InitExtra
    {
        public int? lock_stale_minutes { get; set; } = 30;
        public int? batch_update_size { get; set; } = 30;
        public bool? log_sql_to_console { get; set; } = false;
    }
}
