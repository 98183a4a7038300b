/*
 * Enumerates three CDirect API status values: success, not initialized, version error.
 */
namespace CDirect {
	internal enum CDirectAPIStatus { CDIRECT_API_OK, CDIRECT_API_NOTINITIALIZED, CDIRECT_API_VERSION_ERR }
}
