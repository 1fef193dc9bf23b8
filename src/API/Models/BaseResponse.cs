/*
 * Common envelope fields (a code, a success flag and error text) inherited by every API response
 * type here.
 */
namespace Calsania.WinRT.API.Models
{
    public class BaseResponse
    {
        public string code { get; set; }
        public bool success { get; set; }
        public string error { get; set; }
    }
}
