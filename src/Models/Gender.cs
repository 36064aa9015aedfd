/*
 * Two gender values, with Male numbered 0 and Female numbered 1.
 */
namespace QUAVERIX.Models;

public enum Gender { Male, Female }
