/*
 * Defines CPad log levels and five API status codes for reporting.
 */
namespace CPad {
	enum CPadAPILogLevel  { CPAD_API_DEBUG, CPAD_API_ERROR, CPAD_API_NONE }
	enum CPadPadAPIStatus { CPAD_API_OK, CPAD_API_FAIL, CPAD_API_NOPEN, CPAD_API_NOTINITIALIZED, CPAD_API_VERSION_ERR }
}
