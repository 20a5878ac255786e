/*
 * Audit operation kinds; logs marked NONE are never written as audit rows.
 */
namespace GarroLia
{
    public enum DbAuditLogOperation
    {
        NONE,
        ADD, 
        DELETE, 
        UPDATE
    }
}
