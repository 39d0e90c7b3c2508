using System;

namespace BraroVel {
    public class UserRegister {
        public String userName { get; set; }

        public String password { get; set; }

        public String email { get; set; }

        public String securityQuestion { get; set; }

        public String securityAnswer { get; set; }

        public String pid { get; set; }

        public String tenantId { get; set; }
    }
}
