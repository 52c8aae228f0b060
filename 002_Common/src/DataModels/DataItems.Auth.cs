/*
 * Carries the outcome of an authentication request: a code and description, a success flag, an
 * identifier, user state and age. The registration variant adds a return path.
 */
using Common.Models;

namespace Common.DataModels
{
    class AuthRegisterResult : AuthResult
    {
        public string ReturnPath { get; set; }
    }
    public class AuthResult
    {
        public int Code { get; set; }
        public string Description { get; set; }
        public bool Successful { get; set; }
        public string Ident { get; set; }
        public UserState UserState { get; set; }
        public int Age { get; set; }
    }
}
