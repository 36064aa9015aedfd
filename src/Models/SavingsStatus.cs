/*
 * Four colour-named savings statuses, running from Green 0 through Red 3.
 */
namespace QUAVERIX.Models;

public enum SavingsStatus { Green, Yellow, Gray, Red }
