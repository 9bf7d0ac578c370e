namespace TraceCargasX
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int notification_template_icon_bg = 2130837504;
            public const int rounded_button = 2130837505;
            public const int rounded_button_unavailable = 2130837506;
            public const int rounded_white_button = 2130837507;
        }

        public partial class Id
        {
            public const int edt_email = 2131034112;
            public const int tv_error = 2131034113;
            public const int btn_login = 2131034114;
            public const int btn_cadastro_login = 2131034115;
            public const int tv_usuario = 2131034116;
            public const int tv_selecione = 2131034117;
            public const int btn_disponivel = 2131034118;
            public const int btn_indisponivel = 2131034119;
            public const int btn_iniciar_viagem = 2131034120;
            public const int tv_iniciar_viagem = 2131034121;
            public const int tv_iniciar_viagem_desc = 2131034122;
            public const int lv_pedidos = 2131034123;
            public const int lv_rota = 2131034124;
            public const int edt_pedido = 2131034125;
            public const int rb_curta = 2131034126;
            public const int rb_longa = 2131034127;
            public const int btn_nav_rota = 2131034128;
            public const int btn_nav_origem = 2131034129;
            public const int btn_nav_destino = 2131034130;
            public const int route_number = 2131034131;
            public const int route_nome = 2131034132;
            public const int route_endereco = 2131034133;
            public const int route_endereco_2 = 2131034134;
            public const int pedido_cod = 2131034135;
            public const int pedido_nome_origem = 2131034136;
            public const int pedido_endereco_origem = 2131034137;
            public const int pedido_nome_destino = 2131034138;
            public const int pedido_endereco_destino = 2131034139;
            public const int pedido_distancia = 2131034140;
            public const int action_encerrar = 2131034141;
        }

        public partial class Layout
        {
            public const int activity_login = 2130903040;
            public const int activity_main = 2130903041;
            public const int activity_viagem_layout = 2130903042;
            public const int activity_viagem_rota = 2130903043;
            public const int alert_iniciar_viagem = 2130903044;
            public const int app_nav = 2130903045;
            public const int list_item_locais = 2130903046;
            public const int list_item_pedido = 2130903047;
        }

        public partial class Menu
        {
            public const int menu_viagem = 2131099648;
        }

        public partial class String
        {
            public const int app_name = 2130968576;
            public const int selecione1 = 2130968577;
            public const int selecione2 = 2130968578;
            public const int selecione3 = 2130968579;
            public const int iniciar_viagem = 2130968580;
            public const int iniciar_viagem_desc = 2130968581;
            public const int continuar_viagem = 2130968582;
            public const int continuar_viagem_desc = 2130968583;
            public const int notification_channel_name = 2130968584;
            public const int notification_channel_description = 2130968585;
            public const int notification_channel_stop_service = 2130968586;
            public const int login_titulo = 2130968587;
            public const int login_erro = 2130968588;
            public const int login_entrar = 2130968589;
            public const int login_cadastrar = 2130968590;
            public const int status_disponivel = 2130968591;
            public const int status_indisponivel = 2130968592;
            public const int curta_distancia = 2130968593;
            public const int longa_distancia = 2130968594;
            public const int nav_rota = 2130968595;
            public const int nav_origem = 2130968596;
            public const int nav_destino = 2130968597;
            public const int origem = 2130968598;
            public const int destino = 2130968599;
            public const int encerrar_pedidos = 2130968600;
        }
    }
}
