/*
 * A campaign's priority, stored by the campaign configuration as its member name.
 */
namespace cyvitix.analytics.domain.Enums;

public enum Priority { Low, Normal, High }
